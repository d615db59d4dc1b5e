namespace GalmeRo.Common.Models;

/// <summary>
/// A model whose item can be marked private (see IMasterUser.CanChangeIsPrivateAsync).
/// </summary>
public interface IPrivateItemModel
{
    bool IsPrivate { get; }
}
