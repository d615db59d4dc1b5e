/*
 * Builds id and title lists of records, each narrowed by an optional search term and id, for many
 * kinds of entity: agents, queues, licenses, projects, dependencies, users, roles and fixed enum
 * choices. Most database-backed methods chain specifications into one expression, then run a query
 * through the database factory that applies it, orders by name and projects each row into an
 * IdTitlePair. The others filter inline in the query, or filter in memory over data from the user,
 * role or group services or from enum values. No state is kept between calls, so the methods can
 * be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.EventHandling.Core.Data.Models;
using GalmeRo.NuGetServer.Core.Entities;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Contracts.Models;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Keeps only the three injected dependencies and caches no results, so every call reads its source
/// anew.
/// </summary>
public sealed class FiltersService : IFiltersService
{
    #region Dependencies
    
    /// <summary>
    /// Every database-backed list goes through this factory: each call hands it a lambda over the
    /// entity set, and all but ListUserGroupsAsync also pass an include definition.
    /// </summary>
    private readonly IMasterDatabaseFactory _databaseFactory;
    /// <summary>
    /// Used to resolve the role and user read services at call time, inside ListUserRolesAsync and
    /// ListUserAsync, rather than in the constructor.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Supplies the dictionary of user ids to names that ListUsersAsync filters in memory.
    /// </summary>
    private readonly IUsersService _usersService;

    public FiltersService(
        IMasterDatabaseFactory databaseFactory, 
        IServiceProvider serviceProvider,
        IUsersService usersService)
    {
        _databaseFactory = databaseFactory;
        _serviceProvider = serviceProvider;
        _usersService = usersService;
    }

    #endregion

    #region IFiltersService
    
    /// <summary>
    /// Each pair's id is the facade's own Id, while its title is the name of the Agent the facade
    /// points to.
    /// </summary>
    public async Task<List<IdTitlePair>> ListAgentsAsync(string? searchTerm, long? id)
    {
        // Specifications start from an empty filter, and each And adds a condition. A null id is
        // passed straight to its specification, which receives it as given. The term is matched
        // against the related Agent's name in the query as the search specification does, and a
        // null or empty term leaves that condition out.
        var filterSpecification = new EmptyFilterSpecification<AgentFacade>()
            .And(new IdLookupSpecification<AgentFacade>(id))
            .ToExpression();
    
        // The Include loads Agent with each facade, because its Name drives the search, the order
        // and the title. The LIKE pattern wraps the term in percent signs, so it matches anywhere
        // in the name: "bot" matches both "Robot-01" and "bot-main".
        return await _databaseFactory.QueryAsync<AgentFacade, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .Where(x => string.IsNullOrEmpty(searchTerm) || EF.Functions.Like(x.Agent.Name, "%" + searchTerm + "%"))
                .OrderBy(x => x.Agent.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Agent.Name))
                .ToListAsync(),
            QueryInclude<AgentFacade>.Define(
                x => x.Include(i => i.Agent)));
    }

    /// <summary>
    /// Takes the id as int? where the other entity lookups take long?, so callers must pass a value
    /// that fits in an int.
    /// </summary>
    public async Task<List<IdTitlePair>> ListAgentGroupsAsync(string? searchTerm, int? id)
    {
        // The id and term specifications are joined with And and turned into one expression, so
        // the query can apply them as a single Where condition.
        var filterSpecification = new EmptyFilterSpecification<AgentGroup>()
            .And(new IdLookupSpecification<AgentGroup>(id))
            .And(new SearchTermLookupSpecification<AgentGroup>(searchTerm))
            .ToExpression();

        // QueryAsync is typed here with IdTitlePair rather than a list, and its result is then
        // turned into the List this method returns.
        return (await _databaseFactory.QueryAsync<AgentGroup, IdTitlePair>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<AgentGroup>.Empty())).ToList();
    }
    
    public async Task<List<IdTitlePair>> ListHostsAsync(string? searchTerm, long? id)
    {
        // Filters inline instead of through specifications. The name test is a prefix match,
        // skipped only when the term is null: "Ho" matches "Host1" but not "MyHost". The id test
        // applies only when id has a value.
        return await _databaseFactory.QueryAsync<Host, List<IdTitlePair>>(
            async items => await items
                .Where(x => (searchTerm == null || x.Name.StartsWith(searchTerm)) 
                            && (id == null || x.Id == id))
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<Host>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListWorkDefinitionsAsync(string? searchTerm, long? id)
    {
        // The id and term specifications are combined before the query and applied after the
        // deletion check.
        var filterSpecification = new EmptyFilterSpecification<WorkDefinition>()
            .And(new IdLookupSpecification<WorkDefinition>(id))
            .And(new SearchTermLookupSpecification<WorkDefinition>(searchTerm))
            .ToExpression();
        
        // Rows marked IsDeleted are dropped before the specification runs, so deleted work
        // definitions never appear, even when their id is asked for directly.
        return await _databaseFactory.QueryAsync<WorkDefinition, List<IdTitlePair>>(
            async items => await items
                .Where(x => !x.IsDeleted)
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(), 
            QueryInclude<WorkDefinition>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListAccessGroupsAsync(string? searchTerm, long? id, IMasterUser user)
    {
        // The groups come from the user object, not from the database, and are filtered in memory.
        // A null or empty term skips the name test; otherwise the test is a case-insensitive
        // substring match, so "adm" matches "Administrators". Task.FromResult wraps a list that
        // has already been built.
        return await Task.FromResult((
                from item
                    in await user.ListAvailableGroupsAsync()
                    where
                        (id == null || item.Key == id) &&
                        (string.IsNullOrEmpty(searchTerm) || item.Value.Contains(searchTerm,
                            StringComparison.OrdinalIgnoreCase))
                    orderby item.Value
                    select new IdTitlePair(
                        item.Key, item.Value))
            .ToList());
    }

    public async Task<List<IdTitlePair>> ListWorkflowSchemaAsync(string? searchTerm, long? id)
    {
        // The id and term conditions are combined into one expression, as for the other entity
        // lookups.
        var filterSpecification = new EmptyFilterSpecification<WorkflowSchema>()
            .And(new IdLookupSpecification<WorkflowSchema>(id))
            .And(new SearchTermLookupSpecification<WorkflowSchema>(searchTerm))
            .ToExpression();
        
        // Deleted schemas are dropped first, so only live ones are listed, ordered by name.
        return await _databaseFactory.QueryAsync<WorkflowSchema, List<IdTitlePair>>(
            async items => await items
                .Where(x => !x.IsDeleted)
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(), QueryInclude<WorkflowSchema>.Empty());
    }

    public async Task<List<IdTitlePair>> ListLicensesAsync(string? searchTerm, long? id)
    {
        // Unlike work definitions and projects, licenses get no IsDeleted check, so the result
        // holds every license the specifications accept.
        var filterSpecification = new EmptyFilterSpecification<RobotLicense>()
            .And(new IdLookupSpecification<RobotLicense>(id))
            .And(new SearchTermLookupSpecification<RobotLicense>(searchTerm))
            .ToExpression();

        return await _databaseFactory.QueryAsync<RobotLicense, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<RobotLicense>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListProjectsAsync(string? searchTerm, long? id)
    {
        // The id and term conditions are joined into one expression before the query runs.
        var filterSpecification = new EmptyFilterSpecification<RpaProject>()
            .And(new IdLookupSpecification<RpaProject>(id))
            .And(new SearchTermLookupSpecification<RpaProject>(searchTerm))
            .ToExpression();
        
        // Deleted projects are dropped before the specification, so a request by the id of a
        // deleted project returns an empty list.
        return await _databaseFactory.QueryAsync<RpaProject, List<IdTitlePair>>(
            async items => await items
                .Where(x => !x.IsDeleted)
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<RpaProject>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListScheduleTypesAsync(string? searchTerm, long? id)
    {
        // Uses the same inline prefix and id test as ListHostsAsync: a null term lists all
        // schedule definitions, and a given id narrows the result to at most that one row.
        return await _databaseFactory.QueryAsync<ScheduleDefinition, List<IdTitlePair>>(
            async items => await items
                .Where(x => (searchTerm == null || x.Name.StartsWith(searchTerm))
                            && (id == null || x.Id == id))
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<ScheduleDefinition>.Empty());
    }

    public async Task<List<IdTitlePair>> ListTaskQueues(string? searchTerm, long? id)
    {
        // Builds the same id and term conditions over WorkQueue as ListWorkQueuesAsync.
        var filterSpecification = new EmptyFilterSpecification<WorkQueue>()
            .And(new IdLookupSpecification<WorkQueue>(id))
            .And(new SearchTermLookupSpecification<WorkQueue>(searchTerm))
            .ToExpression();
        
        // Runs the same query as ListWorkQueuesAsync, but QueryAsync is typed with IdTitlePair and
        // its result is then turned into a list.
        return (await _databaseFactory.QueryAsync<WorkQueue, IdTitlePair>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<WorkQueue>.Empty())).ToList();
    }
    
    public async Task<List<IdTitlePair>> ListWorkQueuesAsync(string? searchTerm, long? id)
    {
        // Combines the id and term specifications for work queues into one filter expression.
        var filterSpecification = new EmptyFilterSpecification<WorkQueue>()
            .And(new IdLookupSpecification<WorkQueue>(id))
            .And(new SearchTermLookupSpecification<WorkQueue>(searchTerm))
            .ToExpression();
        
        return await _databaseFactory.QueryAsync<WorkQueue, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<WorkQueue>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListDependencyLicenseAsync(
        string? searchTerm, long? id, long? dependencyId)
    {
        // A third specification, built from dependencyId, adds a condition that ties the licenses
        // to that dependency, on top of the id and term conditions.
        var filterSpecification = new EmptyFilterSpecification<DependencyLicense>()
            .And(new IdLookupSpecification<DependencyLicense>(id))
            .And(new SearchTermLookupSpecification<DependencyLicense>(searchTerm))
            .And(new DependencyLicenseLookupRelatedDependencyIdSpecification(dependencyId))
            .ToExpression();
        
        return await _databaseFactory.QueryAsync<DependencyLicense, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<DependencyLicense>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListDependencyAuthorAsync(
        string? searchTerm, long? id, long? dependencyId)
    {
        // Adds a condition built from dependencyId through the dependency-versions specification,
        // so the listed authors follow the given dependency.
        var filterSpecification = new EmptyFilterSpecification<DependencyAuthor>()
            .And(new IdLookupSpecification<DependencyAuthor>(id))
            .And(new SearchTermLookupSpecification<DependencyAuthor>(searchTerm))
            .And(new DependencyAuthorLookupRelatedDependencyVersionsSpecification(dependencyId))
            .ToExpression();
        
        return await _databaseFactory.QueryAsync<DependencyAuthor, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<DependencyAuthor>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListDependencyTagAsync(
        string? searchTerm, long? id, long? dependencyId)
    {
        // Adds a condition built from dependencyId through the dependencies-tags specification,
        // alongside the id and term conditions.
        var filterSpecification = new EmptyFilterSpecification<DependencyTag>()
            .And(new IdLookupSpecification<DependencyTag>(id))
            .And(new SearchTermLookupSpecification<DependencyTag>(searchTerm))
            .And(new DependencyTagLookupRelatedDependenciesTagsSpecification(dependencyId))
            .ToExpression();
        
        return await _databaseFactory.QueryAsync<DependencyTag, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<DependencyTag>.Empty());
    }

    public async Task<List<IdTitlePair>> ListDataQueuesAsync(string? searchTerm, long? id)
    {
        var filterSpecification = new EmptyFilterSpecification<DataQueue>()
            .And(new IdLookupSpecification<DataQueue>(id))
            .And(new SearchTermLookupSpecification<DataQueue>(searchTerm))
            .ToExpression();

        // Data queues get no deletion check, so the specifications alone decide what is listed.
        return await _databaseFactory.QueryAsync<DataQueue, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<DataQueue>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListDataAsync(
        string? searchTerm, long? id)
    {
        // Parameters are matched, ordered and titled by their Key, not by a name. The term is a
        // prefix, so "Api" matches "ApiUrl".
        return await _databaseFactory.QueryAsync<RpaParameter, List<IdTitlePair>>(
            async items => await items
                .Where(x => (searchTerm == null || x.Key.StartsWith(searchTerm))
                            && (id == null || x.Id == id))
                .OrderBy(x => x.Key)
                .Select(x => new IdTitlePair(
                    x.Id, x.Key))
                .ToListAsync(),
            QueryInclude<RpaParameter>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListUserGroupsAsync(string? searchTerm, string? id)
    {
        // Only the name prefix narrows the result, and a null term lists every user group by name.
        // No include definition is passed to QueryAsync here.
        return await _databaseFactory.QueryAsync<UserGroup, List<IdTitlePair>>(
            async items =>  await items
                .Where(x => searchTerm == null || x.Name.StartsWith(searchTerm))
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(x.Id, x.Name))
                .ToListAsync());
    }
    
    public async Task<List<TextIdTitlePair>> ListUserRolesAsync(string? searchTerm, string? id)
    {
        // The role service is resolved from the provider on each call, so it is obtained only when
        // roles are requested.
        var roleReadService = _serviceProvider.GetRequiredService<IRoleReadService>();
        // Every role is loaded first, and filtering and sorting then happen in memory.
        var roles = await roleReadService.GetAllAsync();

        // string.StartsWith with no comparison argument is case-sensitive and uses the current
        // culture, so "Adm" matches "Admin" but "adm" does not.
        return roles
            .Where(x => searchTerm == null || x.Name.StartsWith(searchTerm))
            .OrderBy(x => x.Name)
            .Select(x => new TextIdTitlePair(x.Id, x.Name)).ToList();
    }

    public async Task<List<IdTitlePair>> ListIsFreeAsync(string? searchTerm, string? id)
    {
        // Always returns the same two fixed entries, 0 for Free and 1 for Locked, whatever the
        // arguments are.
        return await Task.FromResult(new List<IdTitlePair>
        {
            new(0, "Free"),
            new(1, "Locked")
        }.ToList());
    }

    public async Task<List<TextIdTitlePair>> ListUserAsync(string? searchTerm, string? id)
    {
        // The user read service is resolved on each call, and all users are loaded before
        // filtering.
        var userService = _serviceProvider.GetRequiredService<IUserReadService>();
        var users = await userService.GetAllAsync();

        // Users with a null UserName are dropped only when a term is given. With no term they stay
        // in the list, and the default comparer puts null names first.
        return users
            .Where(x => searchTerm == null || (x.UserName != null && x.UserName.StartsWith(searchTerm)))
            .OrderBy(x => x.UserName)
            .Select(x => new TextIdTitlePair(x.Id, x.UserName!)).ToList();
    }

    public async Task<List<TextIdTitlePair>> ListUsersAsync(string? searchTerm, string? id)
    {
        // Filters the id-to-name dictionary in memory. The id must equal a key exactly, and the
        // term must be a case-sensitive prefix of the name. The string key becomes the text id of
        // each pair.
        return (await _usersService.GetUserNamesByIdsDictionary())
            .Where(w =>
                (searchTerm == null || w.Value.StartsWith(searchTerm)) &&
                (id == null || w.Key == id))
            .OrderBy(o => o.Value)
            .Select(s => new TextIdTitlePair(s.Key, s.Value))
            .ToList();
    }

    public async Task<List<IdTitlePair>> ListLicenseStatusAsync(string? searchTerm, string? id)
    {
        // Only three LicenseStatus members pass the filter. Each member's numeric value becomes
        // the id and its enum name becomes the title, so Valid yields its int value with the title
        // "Valid". The order follows Enum.GetValues, which sorts members by their values.
        return await Task.FromResult((from status in Enum.GetValues(typeof(LicenseStatus))
            .Cast<LicenseStatus>()
            where status == LicenseStatus.Valid || 
                  status == LicenseStatus.NotActiveLicense || 
                  status == LicenseStatus.NotFoundLicense
            select new IdTitlePair((int)status, status.ToString()))
            .ToList().ToList());
    }

    public async Task<List<IdTitlePair>> ListRpaProjectTemplateAsync()
    {
        // Takes no filter arguments and returns every template not marked deleted, ordered by
        // name.
        return await _databaseFactory.QueryAsync<RpaProjectTemplate, List<IdTitlePair>>(
            async items => await items
                .Where(x => !x.IsDeleted)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<RpaProjectTemplate>.Empty());
    }

    public async Task<List<IdTitlePair>> ListWorkflowStartTypeAsync(string? searchTerm, string? id)
    {
        // Lists every WorkflowStartTypes member without filtering. Each pair holds the member's
        // int value and its name, in the order of the enum values.
        return await Task.FromResult((from status in Enum.GetValues(typeof(WorkflowStartTypes))
                .Cast<WorkflowStartTypes>()
            select new IdTitlePair((int)status, status.ToString()))
            .ToList().ToList());
    }

    public async Task<List<IdTitlePair>> ListNugetAuthorAsync(
        string? searchTerm, long? id, long? dependencyId)
    {
        // Only the id and term specifications are combined, so the authors are not narrowed by
        // dependencyId.
        var filterSpecification = new EmptyFilterSpecification<NugetAuthor>()
            .And(new IdLookupSpecification<NugetAuthor>(id))
            .And(new SearchTermLookupSpecification<NugetAuthor>(searchTerm))
            .ToExpression();
        
        return await _databaseFactory.QueryAsync<NugetAuthor, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<NugetAuthor>.Empty());
    }
    
    public async Task<List<IdTitlePair>> ListNugetTagAsync(
        string? searchTerm, long? id, long? dependencyId)
    {
        // Only the id and term conditions apply to NuGet tags; the dependencyId argument is not
        // part of the filter.
        var filterSpecification = new EmptyFilterSpecification<NugetTag>()
            .And(new IdLookupSpecification<NugetTag>(id))
            .And(new SearchTermLookupSpecification<NugetTag>(searchTerm))
            .ToExpression();
        
        return await _databaseFactory.QueryAsync<NugetTag, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<NugetTag>.Empty());
    }

    public async Task<List<IdTitlePair>> ListEventSubscriptionsAsync(string? searchTerm, long? id)
    {
        // Event subscriptions are narrowed by the id and term specifications and ordered by name,
        // with no deletion check.
        var filterSpecification = new EmptyFilterSpecification<EventSubscription>()
            .And(new IdLookupSpecification<EventSubscription>(id))
            .And(new SearchTermLookupSpecification<EventSubscription>(searchTerm))
            .ToExpression();
        
        return await _databaseFactory.QueryAsync<EventSubscription, List<IdTitlePair>>(
            async items => await items
                .Where(filterSpecification)
                .OrderBy(x => x.Name)
                .Select(x => new IdTitlePair(
                    x.Id, x.Name))
                .ToListAsync(),
            QueryInclude<EventSubscription>.Empty());
    }

    #endregion
}
