/*
 * Fans out one agent's frames to local FrameSubscriber queues and to other processes through a
 * Redis pub/sub channel named "agent-stream:" plus the agent id. Each message is prefixed with
 * this instance's 32-character random publisher id. Incoming messages with that same id are
 * dropped, so local subscribers get a published frame only once, directly from PublishFrameAsync.
 * Frames from other instances arrive through the Redis callback and are queued to every current
 * subscriber. Subscribe and Unsubscribe maintain the shared subscriber dictionary; Dispose leaves
 * the channel and disposes all subscribers.
 */
using Microsoft.Extensions.Logging;
using StackExchange.Redis;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.Common.AgentProxy
{
    public class RedisFrameBroadcaster : IDisposable
    {
        private readonly ISubscriber _subscriber;
        private readonly string _agentId;
        private readonly ILogger? _logger;
        private readonly string _publisherId;
        private readonly ConcurrentDictionary<Guid, FrameSubscriber> _subscribers = new();
        private bool _disposed = false;
        private const string ChannelPrefix = "agent-stream:";
        /// <summary>
        /// A Guid in "N" format is exactly 32 hex characters, so the id fills this length without
        /// padding.
        /// </summary>
        private const int PublisherIdLength = 32;
        /// <summary>
        /// The size check runs only on frames received from Redis, not in PublishFrameAsync.
        /// </summary>
        private const int MinJpegSize = 100; // Минимальный размер валидного JPEG файла

        public RedisFrameBroadcaster(IConnectionMultiplexer redis, string agentId, ILogger? logger = null)
        {
            _subscriber = redis.GetSubscriber();
            _agentId = agentId;
            _logger = logger;
            _publisherId = Guid.NewGuid().ToString("N");
            var channel = GetChannelName(agentId);
            // Subscribing in the constructor means callbacks can arrive before any viewer
            // subscribes; with no subscribers those frames are simply dropped.
            _subscriber.Subscribe(channel, OnFrameReceived);
            _logger?.LogInformation("Redis broadcaster created for agent {AgentId}, channel: {Channel}, publisherId: {PublisherId}", agentId, channel, _publisherId);
        }

        public int Viewers => _subscribers.Count;

        private string GetChannelName(string agentId)
        {
            return $"{ChannelPrefix}{agentId}";
        }

        private void OnFrameReceived(RedisChannel channel, RedisValue message)
        {
            // Callbacks that arrive after Dispose are ignored.
            if (_disposed) return;

            try
            {
                var data = (byte[]?)message;
                if (data == null || data.Length <= PublisherIdLength) return;

                // The first 32 bytes are read as ASCII and compared with this instance's id; a
                // match is this instance's own publish coming back.
                var publisherId = System.Text.Encoding.ASCII.GetString(data, 0, PublisherIdLength);
                if (publisherId == _publisherId) return;

                // Strips the prefix: a 5032-byte message yields a 5000-byte frame.
                var frame = new byte[data.Length - PublisherIdLength];
                Buffer.BlockCopy(data, PublisherIdLength, frame, 0, frame.Length);

                if (frame.Length < MinJpegSize)
                {
                    _logger?.LogWarning("Received frame too small ({Size} bytes) for agent {AgentId}, skipping", frame.Length, _agentId);
                    return;
                }

                foreach (var subscriber in _subscribers.Values)
                {
                    // The same array instance goes to every subscriber.
                    subscriber.EnqueueFrame(frame);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error processing frame from Redis for agent {AgentId}", _agentId);
            }
        }

        public async Task PublishFrameAsync(byte[] frame, CancellationToken ct = default)
        {
            if (_disposed) return;

            // Local viewers get the frame before the Redis round trip, and still get it if
            // publishing fails.
            foreach (var subscriber in _subscribers.Values)
            {
                subscriber.EnqueueFrame(frame);
            }

            try
            {
                var channel = GetChannelName(_agentId);
                var data = PrependPublisherId(frame);
                await _subscriber.PublishAsync(channel, data);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Error publishing frame to Redis for agent {AgentId}", _agentId);
            }
        }

        private byte[] PrependPublisherId(byte[] frame)
        {
            // ASCII encodes one byte per hex character, so publisherIdBytes is exactly 32 bytes
            // and PadRight changes nothing.
            var publisherIdBytes = System.Text.Encoding.ASCII.GetBytes(_publisherId.PadRight(PublisherIdLength));
            var result = new byte[PublisherIdLength + frame.Length];
            Buffer.BlockCopy(publisherIdBytes, 0, result, 0, PublisherIdLength);
            Buffer.BlockCopy(frame, 0, result, PublisherIdLength, frame.Length);
            return result;
        }

        public FrameSubscriber Subscribe(int maxQueueSize = 10, Func<int>? adaptiveQueueSizeFunc = null)
        {
            var subscriber = new FrameSubscriber(maxQueueSize, adaptiveQueueSizeFunc);
            _subscribers.TryAdd(subscriber.Id, subscriber);
            _logger?.LogDebug("Viewer {SubscriberId} subscribed to Redis broadcast for agent {AgentId}, total viewers: {Viewers}",
                subscriber.Id, _agentId, _subscribers.Count);
            return subscriber;
        }

        public void Unsubscribe(Guid subscriberId)
        {
            // Unknown or already removed ids do nothing, so a subscriber is disposed at most once
            // through this path.
            if (_subscribers.TryRemove(subscriberId, out var subscriber))
            {
                subscriber.Dispose();
                _logger?.LogDebug("Viewer {SubscriberId} unsubscribed from Redis broadcast for agent {AgentId}, remaining viewers: {Viewers}",
                    subscriberId, _agentId, _subscribers.Count);
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;

            var channel = GetChannelName(_agentId);
            // Leaving the channel first stops callbacks before the subscribers are disposed.
            _subscriber.Unsubscribe(channel);

            foreach (var subscriber in _subscribers.Values)
            {
                subscriber.Dispose();
            }

            _subscribers.Clear();
            _logger?.LogInformation("Redis broadcaster disposed for agent {AgentId}", _agentId);
        }
    }
}
