// Stands in for Elsa 3 (Elsa.Common): the clock the engine and GalmeRo.Workflows.Elsa read.

namespace Elsa.Common;

public interface ISystemClock
{
    DateTimeOffset UtcNow { get; }
}

internal sealed class SystemClock : ISystemClock
{
    public DateTimeOffset UtcNow => DateTimeOffset.UtcNow;
}
