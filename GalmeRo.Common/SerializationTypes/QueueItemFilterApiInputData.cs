/*
 * Filter input for querying queue items by queue name, statuses, creation date range, priority,
 * reference, comment and error fields, paged through MaxItems and SkipItems.
 */
using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.SerializationTypes
{
    public class QueueItemFilterApiInputData
    {
        public string QueueName { get; set; }
        /// <summary>
        /// Unlike the other filter fields this is not nullable, so an omitted value arrives as 0
        /// rather than null.
        /// </summary>
        public int MaxItems { get; set; }
        public string Statuses { get; set; }
        public DateTime? CreationStartDate { get; set; }
        public DateTime? CreationEndDate { get; set; }
        public int? Priority { get; set; }
        public string Reference { get; set; }
        public string Comment { get; set; }
        public QueueItemErrorType? ErrorType { get; set; }
        public string ErrorComment { get; set; }
        public bool? UseReferenceStartsWith { get; set; }
        public int? SkipItems { get; set; }

        public QueueItemFilterApiInputData() { }
    }
}
