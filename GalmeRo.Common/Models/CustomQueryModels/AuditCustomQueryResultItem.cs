/*
 * Flat audit result row recording who acted, when, from which address and on what, together with
 * one entity property's name and its old and new values.
 */
using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Models.CustomQueryModels;

public class AuditCustomQueryResultItem
{
    public long Id { get; set; }

    public string User { get; set; }

    public DateTime ActionTime { get; set; }

    public LoggableAction Action { get; set; }

    public string Section { get; set; }

    public string ChangedObject { get; set; }

    public string ChangedObjectName { get; set; }

    public string UserIpAddress { get; set; }

    public string Comment { get; set; }

    public string DomainUserName { get; set; }

    public string NameOfDomain { get; set; }

    public string EntityName { get; set; }

    public string PropertyName { get; set; }

    /// <summary>
    /// Old and new values are stored as text whatever the property's type.
    /// </summary>
    public string OldValue { get; set; }

    public string NewValue { get; set; }
}
