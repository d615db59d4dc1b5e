using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions.ProjectTemplate;

/// <summary>
/// Raised on an attempt to delete the active version of a project template.
/// </summary>
public class ActiveTemplateVersionDeleteException : BusinessLogicException
{
    public ActiveTemplateVersionDeleteException(long templateId)
        : base($"The active version of project template {templateId} cannot be deleted")
    {
    }
}
