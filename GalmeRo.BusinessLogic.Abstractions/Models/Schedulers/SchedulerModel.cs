/*
 * Scheduler settings that link a schedule definition id to an optional work definition or workflow
 * schema, with an active flag, a job id and an access group.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using GalmeRo.BusinessLogic.Abstractions.Models.ScheduleTypes;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;

public class SchedulerModel
{
    public long Id { get; set; }

    [Browsable(false)]
    [Display(Name = "Scheduler_ScheduleType")]
    public int ScheduleDefinitionId { get; set; }

    /// <summary>
    /// Validation accepts whole offsets from -12 through 14 inclusive; -13 or 15 fails with the
    /// given ErrorMessage.
    /// </summary>
    [Range(-12, 14, ErrorMessage = "Scheduler_AuthorTimeZoneOffset_ErrorMessage")]
    [Display(Name = "Scheduler_AuthorTimeZoneOffset")]
    public int AuthorTimeZoneOffset { get; set; }

    public long? WorkDefinitionId { get; set; }

    public long? WorkflowSchemaId { get; set; }

    [Display(Name = "Scheduler_IsActive")]
    public bool IsActive { get; set; }

    public string? JobId { get; set; }

    [Display(Name = "Scheduler_ScheduleType")]
    public ScheduleDefinitionModel? ScheduleType { get; set; }

    public long? AccessGroupId { get; set; }
}
