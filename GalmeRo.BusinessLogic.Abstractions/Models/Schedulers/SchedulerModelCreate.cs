/*
 * Create model that adds no members to the scheduler model.
 */
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;

public class SchedulerModelCreate : SchedulerModel
{
}
