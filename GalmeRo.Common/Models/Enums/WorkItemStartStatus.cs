/*
 * Outcomes of trying to start a work item, each paired with a message through its Description
 * attribute. Members take implicit values from Success at zero. The first 17 line up with
 * TaskStartStatus, so a given number means the same outcome in both.
 */
using System;
using System.ComponentModel;

namespace GalmeRo.Common.Models.Enums;

public enum WorkItemStartStatus
{
    [Description("Work was successfully run")]
    Success,

    [Description("Used master license is invalid, work cannot be run")]
    InvalidMasterLicense,

    [Description("Work is already in progress")]
    WorkAlreadyInProgress,

    [Description("Agent is busy by another work")]
    AgentIsBusy,

    [Description("Agent is disconnected, work cannot be run")]
    AgentIsDisconnected,

    [Description("Added to work queue")]
    AddedToQueue,

    [Description("Not added to work queue by work queue limit")]
    NotAddedToQueueByWorkQueueLimit,

    [Description("Soft stop is in process")]
    SoftStopIsInProcess,

    [Description("Maintenance mode is activated")]
    MaintenanceModeActivated,

    [Description("Invalid parameters")]
    InvalidParameters,

    [Description("The work can't be started on current version of the agent")]
    UnsupportedAgentVersion,

    [Description("No active project version")]
    NoActiveProjectVersion,

    [Description("Failed")]
    Failed,

    [Description("No vacant license")]
    NoVacantLicense,

    [Description("Decryption failed")]
    DecryptionFailed,

    /// <summary>
    /// Marked Obsolete but kept in place, since removing it would shift every later value down by
    /// one.
    /// </summary>
    [Obsolete]
    [Description("Agent not found, work cannot be run")]
    AgentNoFound,

    [Description("License not found, work cannot be run")]
    LicenseNoFound,

    /// <summary>
    /// Undefined is 17 and the only member without a Description.
    /// </summary>
    Undefined,

    /// <summary>
    /// Members from here to the end cover agent, settings and data-queue reasons that have no
    /// TaskStartStatus counterpart.
    /// </summary>
    [Description("The work cannot be run due to incorrect settings")]
    InvalidWorkDefinitionSettings,

    [Description("Reserved agent not found, work cannot be run")]
    ReservedAgentNotFound,

    [Description("Agent groups not found, work cannot be run")]
    AgentGroupsNotFound,

    [Description("Free connected agent not found")]
    FreeConnectedAgentsNotFound,

    [Description("Agent for run was not found")]
    AgentsForStartNotFound,

    [Description("Agent is stopping for new session")]
    AgentStoppedForNewSession,

    [Description("All agents are busy")]
    AllAgentsAreBusy,

    [Description("No new data queue item, work cannot be run")]
    DataQueueItemNotFound
}
