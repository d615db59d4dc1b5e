/*
 * Outcomes of trying to start a task, each with a Description attribute holding its user-facing
 * message. The whole enum is marked Obsolete, so any use of it raises a warning. Its 17 members
 * match the first 17 of WorkItemStartStatus in order and value, with task in place of work.
 */
using System;
using System.ComponentModel;

namespace GalmeRo.Common.Models.Enums;

[Obsolete]
public enum TaskStartStatus
{
    [Description("Task was successfully run")]
    Success,

    [Description("Used master license is invalid, task cannot be run")]
    InvalidMasterLicense,

    [Description("Task is already in progress")]
    TaskAlreadyInProgress,

    [Description("Agent is busy by another task")]
    AgentIsBusy,

    [Description("Agent is disconnected, task cannot be run")]
    AgentIsDisconnected,

    [Description("Added to task queue")] AddedToQueue,

    [Description("Not added to task queue by task queue limit")]
    NotAddedToQueueByTaskQueueLimit,

    [Description("Soft stop is in process")]
    SoftStopIsInProcess,

    [Description("Maintenance mode is activated")]
    MaintenanceModeActivated,

    [Description("Invalid parameters")] InvalidParameters,

    [Description("The task can't be started on current version of the agent")]
    UnsupportedAgentVersion,

    [Description("No active project version")]
    NoActiveProjectVersion,

    [Description("Failed")] Failed,

    [Description("No vacant license")]
    NoVacantLicense,

    [Description("Decryption failed")]
    DecryptionFailed,

    [Description("Agent not found, task cannot be run")]
    AgentNoFound,

    /// <summary>
    /// LicenseNoFound is 16, the last value shared with WorkItemStartStatus.
    /// </summary>
    [Description("License not found, task cannot be run")]
    LicenseNoFound
}
