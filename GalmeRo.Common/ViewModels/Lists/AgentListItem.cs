/*
 * Holds the display pieces of an agent row and the row built from an agent query result.
 * AgentListItem's constructor maps the query fields. It hands state, version and connection text
 * to AgentInfo, which works out the status flags, the client IP and whether diagnostics are shown.
 * HostInfo and AgentGroupInfo are plain id-and-name holders. The column attributes here match the
 * facade row, except that AgentKey is added and AgentGroups has no initializer.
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

public sealed class AgentInfo
{
    /// <summary>
    /// Only DisplayDiagnostic reads this. The parameterless constructor leaves it null, which makes
    /// DisplayDiagnostic false.
    /// </summary>
    private readonly string _agentVersion;

    public AgentInfo()
    {
    }

    public AgentInfo(
        string name,
        bool isConnect,
        bool isFailed,
        bool isReconnecting,
        AgentAction? action,
        string agentVersion,
        string connectedInfo = null)
    {
        Name = name;
        IsConnect = isConnect;
        IsFailed = isFailed;
        IsReconnecting = isReconnecting;
        Action = action;
        _agentVersion = agentVersion;
        // The IP is parsed once, here; changing the connection text later has no effect on
        // ClientIp.
        ClientIp = ParseIpFromConnectedInfo(connectedInfo);
    }

    public string Name { get; set; }
    public bool IsConnect { get; set; }
    public bool IsReconnecting { get; set; }
    public bool IsFailed { get; set; }
    public AgentAction? Action { get; set; }
    public string ClientIp { get; set; }

    /// <summary>
    /// This is recomputed on each read. A null or empty version gives false. Otherwise the string
    /// is parsed as a NuGet version, and a version equal to VersionRequirements.Diagnostic counts
    /// as true because the test is &gt;= 0. A string that does not parse as a version makes the
    /// constructor throw rather than return false.
    /// </summary>
    public bool DisplayDiagnostic
    {
        get
        {
            return !string.IsNullOrEmpty(_agentVersion)
                   && new NuGet.Versioning.NuGetVersion(_agentVersion).CompareTo(VersionRequirements.Diagnostic) >= 0;
        }
    }

    /// <summary>
    /// Splits the text on commas, trims each piece, and returns the value of the first piece that
    /// starts with "IP:" in any letter case. For example, "Name: n1, ip:  abc , Port: 2" gives
    /// "abc". Null or blank input, or no such piece, gives null. A bare "IP:" gives an empty
    /// string.
    /// </summary>
    private static string ParseIpFromConnectedInfo(string connectedInfo)
    {
        if (string.IsNullOrWhiteSpace(connectedInfo))
            return null;

        var parts = connectedInfo.Split(',', StringSplitOptions.TrimEntries);
        foreach (var part in parts)
        {
            if (part.StartsWith("IP:", StringComparison.OrdinalIgnoreCase))
                return part.Substring(3).Trim();
        }

        return null;
    }
}

public sealed class HostInfo
{
    public HostInfo(long hostId, string hostName, bool isConnect)
    {
        Id = hostId;
        Name = hostName;
        IsConnect = isConnect;
    }

    public long Id { get; set; }
    public string Name { get; set; }
    public bool IsConnect { get; set; }
}

public sealed class AgentGroupInfo
{
    public AgentGroupInfo(long agentGroupId, string agentGroupName)
    {
        Id = agentGroupId;
        Name = agentGroupName;
    }

    public long Id { get; set; }
    public string Name { get; set; }
}

[ColumnSettings(FilterElements.SearchTerm)]
public sealed class AgentListItem
{
    public AgentListItem()
    {
    }

    public AgentListItem(AgentCustomQueryResultItem agentData)
    {
        Id = agentData.Id;
        AgentKey = agentData.Key;

        Agent = new AgentInfo(
            agentData.Name,
            AgentStates.ConnectedStates.Contains(agentData.State),
            AgentStates.FailedStates.Contains(agentData.State),
            agentData.ConnectedIsAwaiting ?? false,
            agentData.Action,
            agentData.ConnectedVersion,
            agentData.ConnectedInfo);
        // The host object depends only on HostId having a value, so HostName may still be null
        // inside it.
        Host = agentData.HostId.HasValue
            ? new HostInfo(
                agentData.HostId.Value,
                agentData.HostName,
                agentData.IsHostConnect)
            : null;
        Description = agentData.Description;
        // A null AgentGroups in the query result makes Select throw.
        AgentGroups = agentData.AgentGroups.Select(s => new AgentGroupInfo(s.Id, s.Name)).ToList();
        CreatedOn = agentData.CreatedOn;
        ModifiedOn = agentData.ModifiedOn;
    }

    [ColumnDefinition(Visible = false)] public long Id { get; set; }
    [ColumnDefinition(Visible = false)] public System.Guid AgentKey { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(visible: true, columnReadonly: false)]
    public AgentInfo Agent { get; set; }

    [ColumnDefinition]
    [ColumnSettings(FilterElements.Host, toggeable: false, clickable: false, columnReadonly: false)]
    public HostInfo Host { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenFirst)]
    public string Description { get; set; }

    [ColumnDefinition(Responsive = ColumnResponsivePriority.HiddenSecond, HeaderSort=false)]
    [ColumnSettings(FilterElements.AgentGroup, columnReadonly: false, clickable: false, toggeable: false)]
    public List<AgentGroupInfo> AgentGroups { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }

    [ColumnDefinition(Width = 140, MinWidth = 95, HeaderSort = false, Frozen = true),
     ColumnSettings(visible: true, columnReadonly: true)]
    public string ServiceField { get; set; }
}
