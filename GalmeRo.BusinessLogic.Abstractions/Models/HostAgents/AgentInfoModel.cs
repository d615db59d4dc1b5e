/*
 * Carries an agent's key together with the login and password.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.HostAgents;


public class AgentInfoModel
{
    public Guid Key { get; set; }

    public string Login { get; set; }

    public string Password { get; set; }
}
