/*
 * Holds one parameter value assigned to an agent; ToParameterValue copies the value and the
 * optional login and password into a new ParameterValue, leaving out both ids.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;

public class AgentRpaParameterModel
{
    public long ParameterId { get; set; }

    public long AgentId { get; set; }

    public string Value { get; set; }

    public string? AuthLogin { get; set; }

    public string? AuthPassword { get; set; }

    public ParameterValue ToParameterValue()
    {
        return new ParameterValue
        {
            Value = Value,
            AuthLogin = AuthLogin,
            AuthPassword = AuthPassword
        };
    }
}
