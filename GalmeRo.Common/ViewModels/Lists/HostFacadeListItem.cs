/*
 * Builds one row of a host list from a host query result, pairing a HostListHostItem summary with
 * a per-agent list. The constructor derives the row in one pass: a host counts as connected when
 * the record's ConnectedId is set, and an agent counts as connected when its state is in
 * AgentStates.ConnectedStates. PopulateAgents can later replace the agent list and recompute the
 * connected count on the Host summary, so the count and the list stay in step only when they are
 * changed through it. Two further item classes are declared beside the row type.
 */
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm)]
public sealed class HostFacadeListItem
{
    /// <summary>
    /// PARAMETERLESS CONSTRUCTOR FOR AUTOMAPPER PROJECTIONS.
    /// </summary>
    public HostFacadeListItem() { }

    /// <param name="record">Model from GetHostsByFilter query of IAdminHostRepository</param>
    public HostFacadeListItem(HostFacadeCustomQueryResultItem record)
    {
        Id = record.Host.Id;
        // Example of the connected count: three agents with two in connected states give
        // ConnectedAgentsCount 2, set beside AgentsLimit as the maximum.
        Host = new HostListHostItem(record.Host.Name, record.ConnectedId is not null, record.AgentsLimit,
            record.Agents.Count(p => AgentStates.ConnectedStates.Contains(p.Agent.State)));
        // Agent rows are sorted by ascending Id, so 7, 3, 5 become 3, 5, 7; IsReconnecting is true
        // only for the Reconnecting action, whatever the agent's state.
        Agents = record.Agents.Select(x => new HostFacadeListAgentItem
            {
                Id = x.Id,
                Name = x.Name,
                Action = x.Agent.Action,
                IsConnect = AgentStates.ConnectedStates.Contains(x.Agent.State),
                IsReconnecting = x.Agent.Action == AgentAction.Reconnecting,
                Version = x.Agent.ClientVersion
            })
            .OrderBy(x => x.Id)
            .ToList();
        Version = record.HostVersion;
        Description = record.Host.Description;
        // A missing access group leaves AccessGroup null rather than an empty info object.
        AccessGroup = record.AccessGroup != null ? new AccessGroupInfo(record.AccessGroup.Id, record.AccessGroup.Name) : null;
        CreatedOn = record.CreatedOn;
        ModifiedOn = record.ModifiedOn;
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(searchDisabled: true, sortingDisabled: false)]
    public HostListHostItem Host { get; set; }

    [ColumnDefinition(Width = 250, HeaderSort = false)]
    [ColumnSettings(searchDisabled: true, sortingDisabled: true)]
    public List<HostFacadeListAgentItem> Agents { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    public string Description { get; set; }

    [ColumnDefinition(Width = 150)]
    public string Version { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond, Width = 250)]
    [ColumnSettings(FilterElements.AccessGroup)]
    public AccessGroupInfo AccessGroup { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }

    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(searchDisabled: true, sortingDisabled: true)]
    public string ServiceField { get; set; }

    /// <summary>
    /// Host must already be set, because the parameterless constructor leaves it null and the count
    /// assignment would throw; the given list is stored as passed, without sorting.
    /// </summary>
    public void PopulateAgents(List<HostFacadeListAgentItem> agentItems)
    {
        Host.ConnectedAgentsCount = agentItems.Count(x => x.IsConnect);

        Agents = agentItems;
    }
}

public sealed class HostFacadeListHostItem
{
    public HostFacadeListHostItem() { }

    public HostFacadeListHostItem(string name, bool isConnected, int maxAgentsCount)
    {
        Name = name;
        IsConnect = isConnected;
        MaxAgentsCount = maxAgentsCount;
    }

    public string Name { get; set; }
    public bool IsConnect { get; set; }
    public int ConnectedAgentsCount { get; set; }
    public int MaxAgentsCount { get; set; }
}

public sealed class HostFacadeListAgentItem
{
    public HostFacadeListAgentItem() { }

    public HostFacadeListAgentItem(int id, string name, bool isConnect, bool isReconnecting, AgentAction? action, string version)
    {
        Id = id;
        Name = name;
        Version = version;
        IsConnect = isConnect;
        IsReconnecting = isReconnecting;
        Action = action;
    }

    public long Id { get; set; }
    public string Name { get; set; }
    public string Version { get; set; }
    public bool IsConnect { get; set; }
    public bool IsReconnecting { get; set; }
    public AgentAction? Action { get; set; }
}
