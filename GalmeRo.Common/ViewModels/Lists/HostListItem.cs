/*
 * Builds one host row from a HostCustomQueryResultItem, using the same HostListHostItem summary
 * that the facade row uses. The constructor derives host connection from a non-null ConnectedId,
 * counts agents whose state is in AgentStates.ConnectedStates, and turns each agent into a
 * HostListAgentItem taken from the agent entity itself. The row has no later update step, so its
 * connected count and agent list reflect only the record passed in. HostListHostItem and
 * HostListAgentItem are declared here and carry the nested data.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm)]
public sealed class HostListItem
{
    /// <summary>
    /// PARAMETERLESS CONSTRUCTOR FOR AUTOMAPPER PROJECTIONS.
    /// </summary>
    public HostListItem() { }

    /// <param name="record">Model from GetHostsByFilter query of IAdminHostRepository</param>
    public HostListItem(HostCustomQueryResultItem record)
    {
        Id = record.Id;
        // The connected count and each agent's IsConnect use the same state test, so the count
        // equals the number of agent rows whose IsConnect is true.
        Host = new HostListHostItem(record.Name, record.ConnectedId is not null, record.AgentsLimit,
            record.Agents.Count(p => AgentStates.ConnectedStates.Contains(p.Agent.State)));
        // Id and Name come from the nested Agent, and rows are ordered by ascending Id;
        // IsReconnecting is true only for the Reconnecting action.
        Agents = record.Agents.Select(x => new HostListAgentItem(x.Agent.Id, x.Agent.Name,
                AgentStates.ConnectedStates.Contains(x.Agent.State), x.Agent.Action == AgentAction.Reconnecting,
                x.Agent.Action, x.Agent.ClientVersion))
            .OrderBy(x => x.Id)
            .ToList();
        Description = record.Description;
        Version = record.HostVersion;
        // AccessGroup stays null when the record has no access group.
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
    public List<HostListAgentItem> Agents { get; set; }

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
}

public sealed class HostListHostItem
{
    public HostListHostItem() { }

    public HostListHostItem(string name, bool isConnected, int maxAgentsCount, int connectedAgentsCount)
    {
        Name = name;
        IsConnect = isConnected;
        MaxAgentsCount = maxAgentsCount;
        ConnectedAgentsCount = connectedAgentsCount;
    }

    public string Name { get; set; }
    public bool IsConnect { get; set; }
    public int ConnectedAgentsCount { get; set; }
    public int MaxAgentsCount { get; set; }
}

/// <summary>
/// Action may be null; when HostListItem builds the row, IsReconnecting is then false, since null
/// does not equal Reconnecting.
/// </summary>
public sealed class HostListAgentItem
{
    public HostListAgentItem() { }

    public HostListAgentItem(long id, string name, bool isConnect, bool isReconnecting, AgentAction? action, string version)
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
