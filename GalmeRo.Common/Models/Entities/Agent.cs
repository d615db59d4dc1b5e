/*
 * Models an automation agent with its lifecycle state, current action, current work item and a
 * separate DetailedAgent record holding credentials and screen and notification settings. The
 * transition methods change State, CurrentWorkItemId and UsedSession together and stamp
 * ActionChangeTime through SetAction, so changing these fields one by one can leave them out of
 * step. The password lives in Detailed, which must be loaded before EncryptedValue or
 * UpdateEncryptedValue are used; the agent name serves as SecretKey.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;
using NotificationStatus = Master.Models.Enums.NotificationStatus;

namespace GalmeRo.Common.Models.Entities;

[Index(nameof(Name))]
public class Agent : IHubClient, ILookupEntityNew, IAuditableEntity, IEntity, ISecretEntity, ISoftDelete
{
    /// <summary>
    /// EF Core can use this private constructor to materialize rows, while other code must supply a
    /// Key.
    /// </summary>
    private Agent()
    {
    }

    public Agent(Guid key)
    {
        // Key has a private setter, so it cannot be changed from outside after construction.
        Key = key;
    }

    /// <summary>
    /// Clears the state, action, work item and session flag; the empty ClientVersion makes Version
    /// return null.
    /// </summary>
    public void Reset(DateTime date)
    {
        State = AgentState.None;
        SetAction(AgentAction.None, date);
        CurrentWorkItemId = null;
        UsedSession = false;
        ClientVersion = string.Empty;
    }

    /// <summary>
    /// Same as Reset except that State becomes Failed instead of None.
    /// </summary>
    public void Failed(DateTime date)
    {
        State = AgentState.Failed;
        SetAction(AgentAction.None, date);
        CurrentWorkItemId = null;
        UsedSession = false;
        ClientVersion = string.Empty;
    }

    public void NewSession(DateTime date)
    {
        // The work item survives only when the agent was Reserved, for example after Busy was
        // called while it was not connected; from any other state it is cleared.
        CurrentWorkItemId = State == AgentState.Reserved
            ? CurrentWorkItemId
            : null;

        State = AgentState.Connected;
        SetAction(AgentAction.None, date);
        UsedSession = false;
    }

    public void Busy(long workItemId)
    {
        // A Connected agent stays Connected and any other state becomes Reserved; in both cases
        // IsBusy stays false because State is not Working.
        State = State == AgentState.Connected
            ? AgentState.Connected
            : AgentState.Reserved;
        CurrentWorkItemId = workItemId;
    }

    public void StartWork(long currentWorkItemId, DateTime date)
    {
        // Working plus a work item id makes IsBusy true, and the session is marked as used.
        State = AgentState.Working;
        CurrentWorkItemId = currentWorkItemId;
        UsedSession = true;
        SetAction(AgentAction.None, date);
    }

    public void Reconnected(DateTime date) => SetAction(AgentAction.None, date);

    public void Release(DateTime date)
    {
        // Both lines read the state before it changes: from a disconnected state the agent ends in
        // None with UsedSession false, otherwise it returns to Connected with UsedSession true.
        UsedSession = !AgentStates.DisconnectedStates.Contains(State);
        State = AgentStates.DisconnectedStates.Contains(State)
            ? AgentState.None
            : AgentState.Connected;

        SetAction(AgentAction.None, date);
        CurrentWorkItemId = null;
    }

    public void SetAction(AgentAction action, DateTime date)
    {
        // The only place that sets ActionChangeTime, which has a private setter.
        Action = action;
        ActionChangeTime = date;
    }

    public void UpdateEncryptedValue(string encryptedValue)
    {
        Detailed.Password = encryptedValue;
    }

    public DetailedAgent Detailed { get; set; }

    [Key, Browsable(false)]
    public long Id { get; set; }

    [Required, MaxLength(100)]
    public string Name { get; set; }

    [Required]
    public Guid Key { get; private set; }

    public bool IsDeleted { get; set; }

    public long? HostId { get; set; }

    [Browsable(false)]
    public Host Host { get; set; }
    public AgentAction Action { get; set; }
    public AgentState State { get; set; }
    /// <summary>
    /// Busy alone never makes this true; only StartWork sets Working together with a work item.
    /// </summary>
    public bool IsBusy => State is AgentState.Working && CurrentWorkItemId.HasValue;
    public bool UsedSession { get; set; }
    public string? ClientVersion { get; set; }

    [NotMapped]
    public NuGet.Versioning.NuGetVersion? Version
        => string.IsNullOrEmpty(ClientVersion) ? null : new NuGet.Versioning.NuGetVersion(ClientVersion);

    public long? CurrentWorkItemId { get; set; }
    public WorkItem CurrentWorkItem { get; set; }

    [NotMapped]
    public string ClientId => Id.ToString();
    public DateTime ActionChangeTime { get; private set; }
    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
    public List<AgentGroup> AgentGroups { get; set; }
    public List<AgentGroupAgent> AgentGroupAgents { get; set; }

    [NotMapped]
    public string SecretKey => Name;

    [NotMapped]
    public string EncryptedValue => Detailed.Password;

    [NotMapped]
    public DateTime? DeletedAt { get; set; }
}

/// <summary>
/// Agent details kept in their own entity; Password holds whatever Agent.UpdateEncryptedValue last
/// wrote.
/// </summary>
public class DetailedAgent : IEntity
{
    [Key]
    public long Id { get; set; }
    public string? Description { get; set; }
    public bool WithCredential { get; set; }
    public string? Login { get; set; }
    public string? Password { get; set; }

    /// <summary>
    /// Validation accepts zero up to Int32.MaxValue; null leaves the size unset.
    /// </summary>
    [Range(0, Int32.MaxValue)]
    public int? ScreenWidth { get; set; }

    [Range(0, Int32.MaxValue)]
    public int? ScreenHeight { get; set; }

    public string? NotificationEmail { get; set; }
    public NotificationStatus? NotificationStatuses { get; set; }
    public string? AgentInfo { get; set; }
}
