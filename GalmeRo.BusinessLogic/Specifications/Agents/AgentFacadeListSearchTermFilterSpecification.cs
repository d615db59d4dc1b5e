/*
 * Matches agent facade rows whose agent name, host name, access group name or any agent group name
 * contains the search term. Case is ignored because both sides of each EF LIKE test are
 * lower-cased. Host and access group are null-checked first.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public sealed class AgentFacadeListSearchTermFilterSpecification : FilterSpecification<AgentFacadeCustomQueryResultItem> {
    private readonly string _searchTerm;

    public AgentFacadeListSearchTermFilterSpecification(string searchTerm) {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<AgentFacadeCustomQueryResultItem, bool>> ToExpression() {
        // Surrounding the term with % lets it match anywhere; a null term concatenates to "%%",
        // which matches any non-null name.
        var searchTermPattern = "%" + _searchTerm + "%";

        return item => EF.Functions.Like(item.Agent.Name.ToLower(), searchTermPattern.ToLower())
                       || (item.Host != null && EF.Functions.Like(item.Host.Name.ToLower(), searchTermPattern.ToLower()))
                       || (item.AccessGroup != null && EF.Functions.Like(item.AccessGroup.Name.ToLower(), searchTermPattern.ToLower()))
                       || item.AgentGroups.Any(a => EF.Functions.Like(a.Name.ToLower(), searchTermPattern.ToLower()));
    }
}
