/*
 * Holds a named filter set saved for a user and controller, with its creation time, order number
 * and two child lists: condition items and name/value items.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.FilterSets;


public class FilterSetModel
{
    public int Id { get; set; }

    public string User { get; set; }

    public string ControllerName { get; set; }

    public string Name { get; set; }

    public DateTime CreationTime { get; set; }

    public List<FilterSetItemModel> FilterSetItems { get; set; }

    public List<FilterSetFastItemModel> FilterSetFastItems { get; set; }

    public int OrderNum { get; set; }
}
