using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions;

/// <summary>
/// Raised when an entity that others may refer to could not be deleted.
/// </summary>
public class ReferenceDeletionException : BusinessLogicException
{
    public ReferenceDeletionException(string message) : base(message)
    {
    }
}
