namespace GalmeRo.Common.Enums;

/// <summary>
/// Recognition language of the IDP. The values are the ids of the IdpLanguageOption rows, so they
/// start at 1.
/// </summary>
public enum LanguageOptions
{
    Latin = 1,
    Russian = 2,
    English = 3,
    Spanish = 4,
    Portuguese = 5
}
