using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic
{
    public static class ListSortingModelExtensions
    {
        /// <summary>
        /// Builds the ordering text for System.Linq.Dynamic.Core's OrderBy, e.g. "Name asc, Id desc",
        /// in the order of the sorters. Each client field goes through fieldMapper first; a field
        /// mapped to nothing is skipped, and one that is not a dotted member path throws, so no
        /// other expression text can reach the query.
        /// </summary>
        public static string ToOrdering(this IEnumerable<ListSortingModel> sorters, Func<string, string> fieldMapper)
        {
            var orderings = new List<string>();

            foreach (var sorter in sorters)
            {
                var field = fieldMapper(sorter.Field);

                if (string.IsNullOrEmpty(field))
                {
                    continue;
                }

                if (!field.Split('.').All(IsIdentifier))
                {
                    throw new ArgumentException($"Invalid sorting field '{field}'.", nameof(sorters));
                }

                orderings.Add(field + (sorter.Dir == SortType.Desc ? " desc" : " asc"));
            }

            return string.Join(", ", orderings);
        }

        private static bool IsIdentifier(string part) =>
            part.Length > 0
            && (char.IsLetter(part[0]) || part[0] == '_')
            && part.All(c => char.IsLetterOrDigit(c) || c == '_');
    }
}
