namespace GalmeRo.Common.Enums;

/// <summary>
/// Only items of Active processes are picked up by the IDP processors.
/// </summary>
public enum IdpProcessStatus
{
    Active
}
