namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Source names of audit records whose section is not one of <c>Sections</c>; stored by name.
/// </summary>
public enum LoggableSourceName
{
    Dependencies
}
