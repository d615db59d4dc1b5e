/*
 * Lists the actions written to the audit log, each with an explicit number so stored values stay
 * fixed when members are added.
 */
namespace GalmeRo.Common.Models.Enums;

public enum LoggableAction
{
    /// <summary>
    /// Null is -1, below Create at 0, so it cannot collide with a real action.
    /// </summary>
    Null = -1,

    Create = 0,

    Read = 1,

    Update = 2,

    Delete = 3,

    ChangePassword = 4,

    Login = 5,

    Logout = 6,

    UpdateUserExternalLogin = 7,

    Download = 8,

    Connected = 9,

    Disconnected = 10,

    Start = 11,

    Stop = 12,

    AddRobotLicense = 13,

    DeleteRobotLicense = 14,

    DeleteMasterLicense = 15,

    AddMasterLicense = 16,

    Reconnected = 17,

    SecretKeyChanged = 18,

    ItemClone = 19,

    AgentStartFailed = 20,

    AgentStarting = 21,

    AgentStoping = 22,

    ItemCancel = 23,

    DecryptCredentialFailed = 24,

    SoftStop = 25,

    FileMigrationError = 26,

    SessionTimeout = 27,

    ValidationFailed = 28,

    ApiRequestPerformed = 29,

    WorkflowSchemaMigrationError = 30,

    #region API

    /// <summary>
    /// API actions continue the sequence from 31 through 42, with AnyApiAction first in the group.
    /// </summary>
    AnyApiAction = 31,

    UpdateUserStatus = 32,

    AddExternalAuthentication = 33,

    RemoveActiveDirectoryAuthentication = 34,

    ListVersions = 35,

    GetVersionById = 36,

    CreateVersion = 37,

    UpdateVersion = 38,

    DeleteVersion = 39,

    UpdateUserPassword = 40,

    StartByApi = 41,

    StopByApi = 42

    #endregion
}
