/*
 * Turns one agent-facade query result into a grid row. The constructor copies ids and dates and
 * wraps the agent, host, access group and agent groups in small display objects. The attributes on
 * each property set its column's visibility, width, freezing, sorting and filter. AccessGroupInfo
 * is the id-and-name pair shown in the access group column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

public sealed class AccessGroupInfo
{
    public AccessGroupInfo(long accessGroupId, string accessGroupName)
    {
        Id = accessGroupId;
        Name = accessGroupName;
    }

    public long Id { get; set; }
    public string Name { get; set; }
}

[ColumnSettings(FilterElements.SearchTerm)]
public sealed class AgentFacadeListItem
{
    public AgentFacadeListItem()
    {
    }

    public AgentFacadeListItem(AgentFacadeCustomQueryResultItem agentFacadeData)
    {
        Id = agentFacadeData.Agent.Id;
        // Connected and failed are found by checking State against the two AgentStates sets, and a
        // null ConnectedIsAwaiting counts as false. No connected-info string is passed, so
        // Agent.ClientIp is always null for rows built here.
        Agent = new AgentInfo(agentFacadeData.Agent.Name, AgentStates.ConnectedStates.Contains(agentFacadeData.State),
            AgentStates.FailedStates.Contains(agentFacadeData.State), agentFacadeData.ConnectedIsAwaiting ?? false,
            agentFacadeData.Agent.Action, agentFacadeData.ConnectedVersion);
        // A query item without a host gives a null Host, so the column has to handle null.
        Host = agentFacadeData.Host != null
            ? new HostInfo(agentFacadeData.Host.Id, agentFacadeData.Host.Name, agentFacadeData.IsHostConnect)
            : null;
        Description = agentFacadeData.Agent.Detailed.Description;
        AccessGroup = agentFacadeData.AccessGroup != null
            ? new AccessGroupInfo(agentFacadeData.AccessGroup.Id, agentFacadeData.AccessGroup.Name)
            : null;
        // A null AgentGroups in the query result makes Select throw. An empty one gives an empty
        // list.
        AgentGroups = agentFacadeData.AgentGroups.Select(s => new AgentGroupInfo(s.Id, s.Name)).ToList();
        CreatedOn = agentFacadeData.CreatedOn;
        ModifiedOn = agentFacadeData.ModifiedOn;
    }

    [ColumnDefinition(Visible = false)] public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(visible: true, columnReadonly: false)]
    public AgentInfo Agent { get; set; }

    [ColumnDefinition]
    [ColumnSettings(FilterElements.Host, toggeable: false, clickable: false, columnReadonly: false)]
    public HostInfo Host { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    public string Description { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond)]
    [ColumnSettings(FilterElements.AccessGroup, columnReadonly: true, clickable: false, toggeable: false)]
    public AccessGroupInfo AccessGroup { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond, HeaderSort = false)]
    [ColumnSettings(FilterElements.AgentGroup, false, false, true)]
    public List<AgentGroupInfo> AgentGroups { get; set; } = new List<AgentGroupInfo>();

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }

    /// <summary>
    /// Neither constructor sets ServiceField, so it stays null unless it is assigned later.
    /// </summary>
    [ColumnDefinition(Width = 125, MinWidth = 95, HeaderSort = false, Frozen = true),
     ColumnSettings(visible: true, columnReadonly: true)]
    public string ServiceField { get; set; }
}
