using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Named value handed to robots; agents may override it through <see cref="AgentParameter"/>.
/// Credential types hold an encrypted Value.
/// </summary>
[Permission(
    PermissionEnum.RpaParameterRead,
    PermissionEnum.RpaParameterCreate,
    PermissionEnum.RpaParameterUpdate,
    PermissionEnum.RpaParameterDelete)]
public class RpaParameter : IEntity, IRestrictedEntity, IAuditableEntity, ISecretEntity
{
    [Key]
    public long Id { get; set; }

    public string Key { get; set; }

    public string? Value { get; set; }

    /// <summary>
    /// Written qualified: DataAnnotations also has a DataType.
    /// </summary>
    public Enums.DataType Type { get; set; }

    public string? Description { get; set; }

    public long? AccessGroupId { get; set; }
    public AccessGroup AccessGroup { get; set; }

    /// <summary>
    /// Per-agent values of this parameter.
    /// </summary>
    public List<AgentParameter> AgentParameter { get; set; } = [];

    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    [NotMapped]
    public string SecretKey => Key;

    [NotMapped]
    public string EncryptedValue => Value;

    /// <summary>
    /// Parameters are never soft-deleted.
    /// </summary>
    [NotMapped]
    public bool IsDeleted => false;

    public void UpdateEncryptedValue(string encryptedValue)
    {
        Value = encryptedValue;
    }
}
