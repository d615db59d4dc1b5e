
/*
 * Maps a license utilization record to a list row by copying its fields, all but WorkId, which the
 * row has no property for. The row has no parameterless constructor, so it can only be built from
 * a LicenseUtilizationModel.
 */
namespace GalmeRo.Common.ViewModels.Lists;

public sealed class LicenseUtilizationItem
{
    [ColumnDefinition]
    public string LicenseId { get; set; }

    [ColumnDefinition]
    public string WorkDefinitionName { get; set; }

    [ColumnDefinition]
    public string UserName { get; set; }

    /// <summary>
    /// Start and end times stay null when the model has none.
    /// </summary>
    [ColumnDefinition]
    public DateTime? UtilizeStartTime { get; set; }

    [ColumnDefinition]
    public DateTime? UtilizeEndTime { get; set; }

    public LicenseUtilizationItem(LicenseUtilizationModel model)
    {
        LicenseId = model.LicenseId;
        WorkDefinitionName = model.WorkDefinitionName;
        UserName = model.UserName;
        UtilizeStartTime = model.UtilizeStartTime;
        UtilizeEndTime = model.UtilizeEndTime;
    }
}

public class LicenseUtilizationModel
{
    public string LicenseId { get; set; }
    public long WorkId { get; set; }
    public string WorkDefinitionName { get; set; }
    public string UserName { get; set; }
    public DateTime? UtilizeStartTime { get; set; }
    public DateTime? UtilizeEndTime { get; set; }
}
