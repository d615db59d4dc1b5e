/*
 * Task dependency report: HasAnyDependencies is true once either dictionary holds an entry, and
 * HasQueue plays no part in it.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Tasks;

public sealed class TaskUpdateResult
{
    public bool HasQueue { get; set; }

    public Dictionary<int, string> Processes { get; set; } = [];

    public Dictionary<int, string> Schedulers { get; set; } = [];

    public bool HasAnyDependencies
    {
        get
        {
            return Processes.Any() || Schedulers.Any();
        }
    }
}
