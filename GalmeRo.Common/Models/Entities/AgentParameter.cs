/*
 * Stores an agent's value for an RPA parameter and lets it be handled as a secret: Value is the
 * encrypted value, and the secret key comes from the linked parameter, null when that is not
 * loaded. Id reads and writes ParameterId, and IsDeleted is always false.
 */
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public class AgentParameter : ISecretEntity
{
    public long ParameterId { get; set; }
    public long AgentId { get; set; }
    public string Value { get; set; }
    public RpaParameter RpaParameter { get; set; }
    public Agent Agent { get; set; }

    [NotMapped]
    public string SecretKey => RpaParameter?.SecretKey;

    [NotMapped]
    public string EncryptedValue => Value;

    [NotMapped]
    public bool IsDeleted => false;

    public void UpdateEncryptedValue(string encryptedValue)
    {
        Value = encryptedValue;
    }

    [NotMapped]
    public long Id
    {
        get => ParameterId;
        set => ParameterId = value;
    }
}
