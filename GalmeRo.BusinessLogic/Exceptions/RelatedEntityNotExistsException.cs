using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions;

/// <summary>
/// Raised when a model refers to a related entity (by id) that does not exist.
/// </summary>
public class RelatedEntityNotExistsException : BusinessLogicException
{
    public RelatedEntityNotExistsException(long id, string entityName)
        : base($"{entityName} with Id {id} does not exist")
    {
    }
}
