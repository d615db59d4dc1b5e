using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// One application setting, a row per <see cref="Enums.SettingType"/>. Types listed by the
/// credential manager hold an encrypted Value.
/// </summary>
public class Setting : IEntity, ISecretEntity
{
    [Key]
    public long Id { get; set; }

    public SettingType SettingType { get; set; }

    public string? Value { get; set; }

    [NotMapped]
    public string SecretKey => SettingType.ToString();

    [NotMapped]
    public string EncryptedValue => Value;

    /// <summary>
    /// Settings are never soft-deleted.
    /// </summary>
    [NotMapped]
    public bool IsDeleted => false;

    public void UpdateEncryptedValue(string encryptedValue)
    {
        Value = encryptedValue;
    }

    /// <summary>
    /// The setting itself when it holds a value; empty values are stored unencrypted and so are
    /// left out.
    /// </summary>
    public IEnumerable<ISecretEntity> GetSecrets()
    {
        if (!string.IsNullOrWhiteSpace(Value))
        {
            yield return this;
        }
    }
}
