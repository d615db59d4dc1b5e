/*
 * A mutable record of an agent connection: optional agent and host ids, agent name, client
 * version, and reconnection and connected flags.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;

public class ConnectionState
{
  public long? AgentId { get; set; }

  public string AgentName { get; set; }

  public long? HostId { get; set; }

  public string ClientVersion { get; set; }

  public bool IsReconnection { get; set; }

  public bool IsConnected { get; set; }
}
