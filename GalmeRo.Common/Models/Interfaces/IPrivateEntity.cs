/*
 * Audited, access-restricted entity whose IsPrivate flag can be set.
 */
namespace GalmeRo.Common.Models.Interfaces;

public interface IPrivateEntity : IRestrictedEntity, IAuditableEntity
{
    bool IsPrivate { get; set; }
}
