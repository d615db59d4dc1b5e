/*
 * Drains an async sequence into a list in arrival order, awaiting each item before adding it.
 */
namespace GalmeRo.Infrastructure;

public static class AsyncEnumerableExtensions
{
    public static async Task<ICollection<T>> AllResultsAsync<T>(this IAsyncEnumerable<T> asyncEnumerable)
    {
        var result = new List<T>();
        await foreach (var entity in asyncEnumerable)
            result.Add(entity);
        return result;
    }
}
