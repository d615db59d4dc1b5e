/*
 * Whether a project template is a Script (0) or a Project (1).
 */
namespace GalmeRo.Common.Models.Enums;

public enum ProjectTemplateType
{
    Script = 0,

    Project = 1
}
