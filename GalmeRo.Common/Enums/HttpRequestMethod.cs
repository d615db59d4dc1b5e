namespace GalmeRo.Common.Enums;

/// <summary>
/// Server copy of the workflow contract enum of the same name; CoreEnumExtensions maps between
/// them.
/// </summary>
public enum HttpRequestMethod
{
    Undefined = 0,
    Get = 1,
    Post = 2,
    Put = 3,
    Delete = 4
}
