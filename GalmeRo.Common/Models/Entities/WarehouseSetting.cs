/*
 * Stored warehouse provider setting whose Configuration text doubles as the secret value.
 * ISecretEntity reads it as EncryptedValue keyed by Name, and UpdateEncryptedValue writes it back.
 * Equality depends only on Id and Type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using static GalmeRo.Common.Enums.WarehouseStatic;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public sealed class WarehouseSetting : IAuditableEntity, IEntity, ISecretEntity, IEquatable<WarehouseSetting>
{
    public long Id { get; set; }

    [MaxLength(100)]
    public string Name { get; set; }

    public WarehouseProviderType Type { get; set; }

    [MaxLength(255)]
    public string Path { get; set; }
    public string Configuration { get; set; }

    public DateTime CreatedOn { get; set; }

    [MaxLength(36)]
    public string CreatedBy { get; set; }

    public DateTime? ModifiedOn { get; set; }

    [MaxLength(36)]
    public string ModifiedBy { get; set; }

    public bool Equals(WarehouseSetting other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (other is null)
        {
            return false;
        }

        // Name, Path and Configuration play no part, so two unsaved settings with Id 0 and the
        // same Type compare equal.
        return Id == other.Id && Type == other.Type;
    }

    public override bool Equals(object obj) => Equals(obj as WarehouseSetting);

    /// <summary>
    /// XOR of the same two fields that Equals compares, so equal settings hash alike.
    /// </summary>
    public override int GetHashCode() => Id.GetHashCode() ^ Type.GetHashCode();

    /// <summary>
    /// NotMapped keeps these adapter properties out of the database; IsDeleted is fixed at false.
    /// </summary>
    [NotMapped]
    public string SecretKey => Name;

    [NotMapped]
    public string EncryptedValue => Configuration;

    [NotMapped]
    public bool IsDeleted => false;

    public void UpdateEncryptedValue(string encryptedValue)
    {
        Configuration = encryptedValue;
    }

}
