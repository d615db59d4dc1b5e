/*
 * Wraps the default bookmark queue purger and turns an InvalidOperationException raised during a
 * purge into a logged warning, so the purge call then completes normally; any other exception
 * type, including cancellation, still propagates.
 */
using Elsa.Workflows.Runtime;
using Microsoft.Extensions.Logging;

namespace GalmeRo.Workflows.Elsa;

internal class BookmarkQueuePurgerExceptionDecorator : IBookmarkQueuePurger
{
    private readonly IBookmarkQueuePurger _innerBookmarkQueuePurger;
    private readonly ILogger<BookmarkQueuePurgerExceptionDecorator> _logger;

    /// <summary>
    /// Takes the concrete DefaultBookmarkQueuePurger rather than the interface, so the purger being
    /// wrapped is always that implementation.
    /// </summary>
    public BookmarkQueuePurgerExceptionDecorator(DefaultBookmarkQueuePurger bookmarkQueuePurger,
        ILogger<BookmarkQueuePurgerExceptionDecorator> logger)
    {
        _innerBookmarkQueuePurger = bookmarkQueuePurger;
        _logger = logger;
    }

    public async Task PurgeAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            await _innerBookmarkQueuePurger.PurgeAsync(cancellationToken);
        }
        catch (InvalidOperationException ex) // pattern for catching db error
        {
            // The exception is not rethrown, so the caller cannot tell that this purge failed.
            _logger.LogWarning(ex, "DB error in BookmarkQueuePurger, will retry on next scheduled tick");
        }
    }
}
