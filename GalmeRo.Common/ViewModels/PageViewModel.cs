/*
 * Computes paging state from an item count and builds the list of page links to show, where -1
 * marks a gap between shown page numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalmeRo.Common.ViewModels
{
    public class PageViewModel
    {
        public int PageNumber { get; set; }
        public int TotalPages { get; private set; }

        public bool HasPreviousPage
        {
            get { return PageNumber > 1; }
        }

        public bool HasNextPage
        {
            get { return PageNumber < TotalPages; }
        }

        public PageViewModel(int count, int pageNumber, int pageSize)
        {
            PageNumber = pageNumber;
            TotalPages = (int)Math.Ceiling(count / (double)pageSize);
        }

        /// <summary>
        /// Takes a window of up to three pages on each side of PageNumber, then adds page 1 and the
        /// last page, with -1 where pages are skipped. For example, page 10 of 20 gives 1, -1, 7 to
        /// 13, -1, 20, and page 2 of 20 gives 1 to 5, -1, 20.
        /// </summary>
        public List<int> CreatePaginationList()
        {
            var start = PageNumber - 3;
            if (start < 1)
            {
                start = 1;
            }

            var end = PageNumber + 3;
            if (end > this.TotalPages)
            {
                end = this.TotalPages;
            }

            // total goes negative when PageNumber is far past TotalPages, for example page 10 of 2
            // gives 2 - 6 = -4, and the method then returns an empty list.
            var total = end - (start - 1);
            if (total < 0)
            {
                return new List<int>();
            }

            var list = Enumerable.Range(start, total).ToList();
            if (!list.Any())
            {
                return list;
            }

            if (list.First() != 1)
            {
                list.Insert(0, 1);
                if (list[1] != 2)
                {
                    list.Insert(1, -1);
                }
            }

            if (list.Last() != TotalPages)
            {
                if (list.Last() != TotalPages - 1)
                {
                    list.Add(-1);
                }

                list.Add(TotalPages);
            }

            return list;
        }
    }
}
