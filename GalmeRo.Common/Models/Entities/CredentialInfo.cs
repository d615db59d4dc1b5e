/*
 * Audited record pairing a secret key with its salt; DataType.Password marks the key for
 * password-style display and input.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public class CredentialInfo : IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    [DataType(DataType.Password)]
    public string SecretKey { get; set; }

    public string Salt { get; set; }
    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}
