namespace GalmeRo.Common.Enums;

/// <summary>
/// Server copy of the workflow contract enum of the same name; CoreEnumExtensions maps between
/// them.
/// </summary>
public enum HttpRequestContentType
{
    Undefined = 0,
    ApplicationJson = 1,
    ApplicationXml = 2,
    TextXml = 3
}
