namespace GalmeRo.Common.Models.Interfaces;

/// <summary>
/// Names of properties that any master entity may carry and that the detailed audit treats alike
/// for every entity type.
/// </summary>
public interface IAnyMasterEntity
{
    string ConcurrencyStamp { get; }

    string Password { get; }
}
