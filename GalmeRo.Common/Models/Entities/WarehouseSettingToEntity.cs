/*
 * Join row assigning a WarehouseSetting, by SettingId, to a WarehouseEntities value, with audit
 * fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using static GalmeRo.Common.Enums.WarehouseStatic;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// The index on Entity is not declared unique, so several rows may share one Entity.
/// </summary>
[Index(nameof(Entity))]
public class WarehouseSettingToEntity : IAuditableEntity
{
    public long Id { get; set; }

    public WarehouseEntities Entity { get; set; }

    public long SettingId { get; set; }

    public WarehouseSetting Setting { get; set; }


    public DateTime CreatedOn { get; set; }

    [MaxLength(36)]
    public string CreatedBy { get; set; }

    public DateTime? ModifiedOn { get; set; }

    [MaxLength(36)]
    public string ModifiedBy { get; set; }
}
