// Stands in for Elsa 3 (Elsa.Workflows.Core): an activity input; the stand-in holds a literal value.

namespace Elsa.Workflows.Models;

public sealed class Input<T>
{
    private readonly T _value;

    public Input(T value)
    {
        _value = value;
    }

    public T Get(ActivityExecutionContext context) => _value;
}
