using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A user's saved settings for one list (ControllerName): columns, success period, auto refresh
/// and list-specific extended settings (text).
/// </summary>
public class TableSettings : IEntity
{
    [Key]
    public long Id { get; set; }

    public string ControllerName { get; set; }

    public string UserId { get; set; }

    public PeriodExt? SuccessPeriod { get; set; }

    public bool AutoRefreshEnabled { get; set; }

    public int? AutoRefreshInterval { get; set; }

    public string? ExtendedSettings { get; set; }

    public List<TableColumnSetting> ColumnSettings { get; set; }
}
