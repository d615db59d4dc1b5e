using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions;

/// <summary>
/// Raised when the entity an operation works on is not found.
/// </summary>
public class EntityNotFoundException : BusinessLogicException
{
    public EntityNotFoundException() : base("Entity not found")
    {
    }

    public EntityNotFoundException(string message) : base(message)
    {
    }
}
