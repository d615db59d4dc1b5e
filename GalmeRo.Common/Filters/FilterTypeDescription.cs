/*
 * Settable description of a filter type: display, full and type names, plus enum names.
 */
namespace GalmeRo.Common.Filters
{
    public class FilterTypeDescription
    {
        public string DisplayName { get; set; }
        public string FullName { get; set; }
        public string TypeName { get; set; }
        public string[] EnumNames { get; set; }
    }
}
