/*
 * Maps numeric workflow ids to their cancellation token sources.
 */
using System.Threading;

namespace GalmeRo.BusinessLogic.Abstractions.WorkflowToken;

public sealed class WorkflowCancellationCache
{
    public Dictionary<long, CancellationTokenSource> CancellationTokens { get; set; }
}
