/*
 * List filter with a flag for showing all licenses, plus base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class RobotListFilter : ListFilterBase
{
    public bool ShowAllLicenses { get; set; }
}
