/*
 * Combines an access group with its user-group details and its agent groups; either list may be
 * null.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

public class GroupDetailsModel
{
    public AccessGroup AccessGroup { get; set; }

    public List<UserGroupDetailsModel>? UserGroups { get; set; }

    public List<AgentGroup>? AgentGroups { get; set; }
}
