using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// History of user actions, which are relative to tables or table columns, for example: column name was changed
/// </summary>
public class AuditLog : IEntity
{
    /// <summary>
    /// Primary key. Identificator of the user's action
    /// </summary>
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// User's login, who initiate the action. Empty if the user is not identify: process or anonymous user
    /// </summary>
    [MaxLength(2048)]
    public string? User { get; set; }

    /// <summary>
    /// Time of the action
    /// </summary>
    public DateTime ActionTime { get; set; }

    /// <summary>
    /// Type of action with one of values: Create, Edit, Delete, StatusChange
    /// </summary>
    public LoggableAction Action { get; set; }

    /// <summary>
    /// Section, where the action was initiated. Format: catogory/section/subsection
    /// </summary>
    [MaxLength(100)]
    public string? Section { get; set; }

    /// <summary>
    /// Changed object: for example, the row identificator from the changed table
    /// </summary>
    [MaxLength(36)]
    public string? ChangedObject { get; set; }

    /// <summary>
    /// Changed object name: for example, the value from the changed column. 
    /// </summary>
    [MaxLength(2048)]
    public string? ChangedObjectName { get; set; }

    /// <summary>
    /// User's IP. Empty if the user is not identify: process or anonymous user
    /// </summary>
    [MaxLength(100)]
    public string? UserIpAddress { get; set; }
    /// <summary>
    /// Comment - for example: consider reason sign
    /// </summary>
    public string? Comment { get; set; }
    /// <summary>
    /// Domain user name without login
    /// </summary>
    [MaxLength(50)]
    public string? DomainUserName { get; set; }
    /// <summary>
    /// Domain name without user
    /// </summary>
    [MaxLength(50)]
    public string? NameOfDomain { get; set; }
    /// <summary>
    /// Entity name
    /// </summary>
    public string? EntityName { get; set; }
    /// <summary>
    /// Property name
    /// </summary>
    public string? PropertyName { get; set; }
    /// <summary>
    /// Old value of a property
    /// </summary>
    public string? OldValue { get; set; }
    /// <summary>
    /// New value of a property
    /// </summary>
    public string? NewValue { get; set; }
}
