/*
 * Create model that adds no members to the schedule definition.
 */
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Models.ScheduleTypes;

public class ScheduleDefinitionModelCreate : ScheduleDefinitionModel
{
}
