/*
 * Builds audit text about access group changes and writes audit records under the current user's
 * login. Group lookup and the text helpers are kept apart from the recording call.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services
{
    public class AuditHelperService : IAuditHelperService
    {
        private readonly IAuditService _auditService;
        private readonly IMasterUser _currentUser;
        private readonly IAccessGroupsService _accessGroupsService;
        public AuditHelperService(IMasterUser user, IAuditService auditService, IAccessGroupsService accessGroupsService)
        {
            _auditService = auditService;
            _currentUser = user;
            _accessGroupsService = accessGroupsService;
        }
        /// <summary>
        /// Old id 3 named "A" and new id 5 give "Removed group: \"A\". "; the trailing space lets
        /// the selected-group text follow. The same id or a null old group gives an empty string.
        /// </summary>
        public string GetChangesString(AccessGroup? oldGroup, AccessGroup? newGroup)
        {
            return oldGroup?.Id == newGroup?.Id || oldGroup == null ? string.Empty : $"Removed group: \"{oldGroup.Name}\". ";
        }

        public string GetSelectedGroupString(AccessGroup? group)
        {
            return group == null ? string.Empty : $"Selected group: \"{group.Name}\".";
        }

        public async Task<AccessGroup?> GetAccessGroupAsync(long? id)
        {
            // A null id skips the lookup and returns null.
            return id == null ? null : await _accessGroupsService.FindAsync(id.Value);
        }

        /// <summary>
        /// A null changedObjectId is passed on as null; otherwise the id is sent as text.
        /// </summary>
        public async Task AddAuditRecord(LoggableAction action, string section, long? changedObjectId = null, string comment = "", string changedObjectName = "") => await _auditService.AddAuditRecord(_currentUser.Login, action, section, changedObjectId?.ToString(), comment, changedObjectName);
    }
}
