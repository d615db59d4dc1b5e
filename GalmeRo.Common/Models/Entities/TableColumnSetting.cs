/*
 * Stores one column setting of a saved table: its kind, column name and Order position, linked to
 * its TableSettings row by TableSettingsId.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public class TableColumnSetting : IEntity
{
    [Key]
    public long Id { get; set; }

    public long TableSettingsId { get; set; }

    public TableColumnSettingType SettingType { get; set; }

    public string ColumnName { get; set; }

    public int Order { get; set; }
}
