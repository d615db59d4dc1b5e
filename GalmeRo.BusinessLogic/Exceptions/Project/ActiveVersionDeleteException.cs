using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions.Project;

/// <summary>
/// Raised on an attempt to delete the active version of a project or template.
/// </summary>
public class ActiveVersionDeleteException : BusinessLogicException
{
    public ActiveVersionDeleteException(long projectId)
        : base($"The active version of project {projectId} cannot be deleted")
    {
    }
}
