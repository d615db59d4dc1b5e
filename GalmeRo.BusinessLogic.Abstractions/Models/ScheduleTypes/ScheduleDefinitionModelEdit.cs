/*
 * Edit model that adds dependent schedulers keyed by id, starting empty.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.ScheduleTypes;

public class ScheduleDefinitionModelEdit : ScheduleDefinitionModel
{
    public Dictionary<long, string> DependentSchedulers { get; set; } = [];
}
