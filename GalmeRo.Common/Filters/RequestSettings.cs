/*
 * Mutable bundle of list request state: a filter set, a ListFilterBase, sort column and direction,
 * page number, client time zone offset in hours and a menu collapse flag.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Filters
{
    public class RequestSettings
    {
        public FilterSet FilterSet { get; set; }
        public ListFilterBase FilterSetKir { get; set; }
        public string SortColumnName { get; set; }
        public SortType SortType { get; set; }
        public int PageNumber { get; set; }
        public int ClientTimeZoneOffset { get; set; }
        public bool IsMenuCollapsed { get; set; }
    }
}
