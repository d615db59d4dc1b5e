namespace GalmeRo.Common.Models.Enums;

/// <summary>
/// Type of an RPA parameter value. StandardCredential and AuthCredential values are stored
/// encrypted; AuthCredential holds a login and password as JSON.
/// </summary>
public enum DataType
{
    Text,
    Integer,
    Flag,
    StandardCredential,
    AuthCredential
}
