namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Kind of a background process.
/// </summary>
public enum BackgroundAction
{
    ChangeStorable,
    TaskHistoryClean
}
