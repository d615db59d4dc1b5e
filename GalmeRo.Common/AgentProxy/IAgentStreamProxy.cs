/*
 * Counts viewers, hands out frame subscribers and removes them by id.
 */
using System;

namespace GalmeRo.Common.AgentProxy
{
    public interface IAgentStreamProxy : IDisposable
    {
        int Viewers { get; }
        FrameSubscriber Subscribe();
        void Unsubscribe(Guid subscriberId);
    }
}
