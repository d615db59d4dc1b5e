/*
 * Machine details a client reports to its hub: OS, computer name, MAC address, license mode and an
 * offset-aware timestamp.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model;

public class ClientInfo
{
    public string OperationSystem { get; init; }
    
    public string ComputerName { get; init; }
    
    public bool UsingLocalLicense { get; init; }
    
    public string MacAddress { get; init; }
    
    public DateTimeOffset DateTime { get; init; }
}
