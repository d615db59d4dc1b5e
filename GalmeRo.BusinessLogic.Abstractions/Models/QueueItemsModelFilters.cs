/*
 * Holds filter and paging criteria for the items of one queue. The constructor normalizes input:
 * DateTime.MinValue dates become null and other dates are tagged UTC, a null starts-with flag
 * becomes false, and Take and Skip get defaults. Statuses stays a raw comma-separated string until
 * GetParsedStatuses converts it into enum values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models
{
    public class QueueItemsModelFilters
    {
        public long QueueId { get; set; }
        public string Statuses { get; set; }  // separated by coma
        public DateTime? CreatedFrom { get; set; }
        public DateTime? CreatedTo { get; set; }
        public int? Priority { get; set; }
        public string Reference { get; set; }
        public bool UseReferenceStartsWith { get; set; }
        public string Comment { get; set; }
        public QueueItemErrorType? ErrorType { get; set; }
        public string ErrorComment { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }

        /// <summary>
        /// Parses each comma-separated entry case-insensitively; entries that fail to parse are
        /// dropped and duplicates are kept. Numeric text such as "7" also parses, even when no
        /// member has that value.
        /// </summary>
        public List<QueueItemStatus> GetParsedStatuses()
        {
            // Null or empty input yields an empty list rather than null.
            if (string.IsNullOrEmpty(Statuses))
            {
                return new List<QueueItemStatus>();
            }

            return Statuses
                .Split(",", StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Enum.TryParse(typeof(QueueItemStatus), s, true, out var qis) ? qis : null)
                .Where(p => p != null)
                .Cast<QueueItemStatus>()
                .ToList();
        }

        public QueueItemsModelFilters(
            long queueId,
            string statuses,
            DateTime? createdFrom = null,
            DateTime? createdTo = null,
            int? priority = null ,
            string reference = "",
            bool? useReferenceStartsWith = false,
            string comment = "" ,
            QueueItemErrorType? errorType = null,
            string errorComment = "" ,
            int? take = null ,
            int? skip = null)
        {
            QueueId = queueId;
            Statuses = statuses;
            CreatedFrom = NormalizeDate(createdFrom);
            CreatedTo = NormalizeDate(createdTo);
            Priority = priority;
            Reference = reference;
            // Null counts as false.
            UseReferenceStartsWith = useReferenceStartsWith == true;
            Comment = comment;
            ErrorType = errorType;
            ErrorComment = errorComment;
            // Zero, negative or missing take becomes 100; for example take 0 gives 100, take 20
            // stays 20.
            Take = take == null || take <= 0 ? 100 : take.Value;
            // Negative or missing skip becomes 0.
            Skip = skip == null || skip < 0 ? 0 : skip.Value;
        }

        private static DateTime? NormalizeDate(DateTime? date)
        {
            // MinValue is treated as "not set", the same as null.
            if (!date.HasValue || date == DateTime.MinValue)
            {
                return null;
            }

            // SpecifyKind only relabels the kind without shifting the clock, so 10:00 local stays
            // 10:00, now marked UTC.
            return DateTime.SpecifyKind(date.Value, DateTimeKind.Utc);
        }
    }
}
