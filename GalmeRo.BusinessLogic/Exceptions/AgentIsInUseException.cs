using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions;

/// <summary>
/// Raised when an agent cannot be deleted because it is in use; the message is the validator's error.
/// </summary>
public class AgentIsInUseException : BusinessLogicException
{
    public AgentIsInUseException(string error) : base(error)
    {
    }
}
