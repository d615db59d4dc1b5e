/*
 * Exposes a nullable AccessGroupId, so an entity may have no access group.
 */
namespace GalmeRo.Common.Models.Interfaces;

public interface IRestrictedEntity
{
    long? AccessGroupId { get; }
}
