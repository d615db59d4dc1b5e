/*
 * Matches agent list rows whose name, host name or any agent group name contains the term. Case is
 * ignored because EF LIKE gets both sides lower-cased, and Name and HostName are null-checked
 * first.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public sealed class AgentListSearchTermFilterSpecification : FilterSpecification<AgentCustomQueryResultItem> {
    private readonly string _searchTerm;

    public AgentListSearchTermFilterSpecification(string searchTerm) {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression() {
        // Wrapping the term in % makes LIKE match it anywhere, e.g. "web" becomes "%web%".
        var searchTermPattern = "%" + _searchTerm + "%";

        return item => (item.Name != null && EF.Functions.Like(item.Name.ToLower(), searchTermPattern.ToLower()))
                       || (item.HostName != null && EF.Functions.Like(item.HostName.ToLower(), searchTermPattern.ToLower()))
                       || item.AgentGroups.Any(a => EF.Functions.Like(a.Name.ToLower(), searchTermPattern.ToLower()));
    }
}
