/*
 * Holds a schedule definition with its execution time as text and its creation and last
 * modification times.
 */
using System;

using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.ViewModels
{
    public class ScheduleTypeViewModel
    {
        public ScheduleDefinition ScheduleType { get; set; }
        public string ExecutionTime { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
