/*
 * Forces a full, blocking collection that also compacts the large object heap. A lock makes
 * concurrent requests run one at a time, and the total allocated byte count is logged afterwards.
 */
using System.Runtime;

using Microsoft.Extensions.Logging;

using GalmeRo.BusinessLogic.Abstractions.Services;

namespace GalmeRo.BusinessLogic.Services;

public class SystemService : ISystemService
{
	private readonly ILogger _logger;
	private readonly object _lock = new();

	public SystemService(ILogger<SystemService> logger)
	{
		_logger = logger;
	}

	public void RequestGCCollect()
	{
		lock (_lock)
		{
			// CompactOnce resets after the next blocking full collection, so it is set again on
			// every request.
			GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, blocking: true, compacting: true);
		}

		// GetTotalAllocatedBytes counts bytes allocated over the process lifetime, not the heap
		// size left after the collection.
		_logger.LogInformation("GC collected finish. TotalAllocatedBytes: {TotalAllocatedBytes}", GC.GetTotalAllocatedBytes());
	}
}
