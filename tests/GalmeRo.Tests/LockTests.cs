/*
 * Checks that a lock held under a name keeps a second Lock call on the same name blocked until the
 * holder is disposed.
 */
using GalmeRo.Infrastructure.MasterLockLib.InMemory;

namespace GalmeRo.Tests;

public class LockTests
{
    [Fact]
    public async Task A_held_lock_keeps_a_second_taker_waiting_until_it_is_released()
    {
        var provider = new InMemoryLockProvider();
        var name = Guid.NewGuid().ToString();

        var first = provider.CreateLock(name).Lock();
        var second = Task.Run(() => provider.CreateLock(name).Lock());

        // If the delay wins the race, the second Lock has not returned within 300 ms while the
        // first lock is held.
        Assert.NotSame(second, await Task.WhenAny(second, Task.Delay(300)));
        await first.DisposeAsync();
        using var taken = await second.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.NotNull(taken);
    }
}
