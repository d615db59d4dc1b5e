/*
 * Edit model that adds no members to the scheduler model.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;

public class SchedulerModelEdit : SchedulerModel
{
}
