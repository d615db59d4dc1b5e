using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions;

/// <summary>
/// Raised when an entity cannot be deleted because a workflow uses it.
/// </summary>
public class EntityUsedInWorkflowException : BusinessLogicException
{
    public EntityUsedInWorkflowException(long id) : base($"Entity with Id {id} is used in a workflow")
    {
    }
}
