/*
 * Audit helpers: adding a record for an action and section, describing one access group as a
 * string, diffing two groups as a string, and fetching a group by nullable id.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAuditHelperService
{
    /// <summary>
    /// The object id defaults to null, and both comment and object name default to empty strings.
    /// </summary>
    Task AddAuditRecord(LoggableAction action, string section, long? changedObjectId = null, string comment = "", string changedObjectName = "");
    string GetSelectedGroupString(AccessGroup group);
    string GetChangesString(AccessGroup oldGroup, AccessGroup newGroup);
    Task<AccessGroup> GetAccessGroupAsync(long? id);
}
