// Stands in for Elsa 3 (Elsa.Workflows.Core): the memory of one workflow instance, holding the result each
// activity stored, under the activity id.

namespace Elsa.Workflows.Memory;

public sealed class MemoryRegister
{
    internal Dictionary<string, object?> Blocks { get; } = [];
}
