/*
 * Reports an updated host by id and name, with its dependent agents in a long-to-string map;
 * HasAnyDependencies is true only when that map has at least one entry.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.Host;

public sealed class HostUpdateResult
{
    public long Id { get; set; }
    public string Name { get; set; } = default!;
    public Dictionary<long, string> DependentAgents { get; set; } = [];
    public bool HasAnyDependencies => DependentAgents.Count != 0;
}
