/*
 * Consumes string-keyed Kafka messages from the configured topics and republishes each one as a
 * custom event, wrapped with its topic, partition, offset, timestamp and headers. The constructor
 * maps each topic name to an event type id. ExecuteAsync builds and subscribes the consumer and
 * loops on Consume. ProcessKafkaMessageAsync resolves the event type and publishes through a
 * scoped IEventBus. With auto-commit off, an offset is committed only after a successful publish;
 * a failure seeks back so the same message is consumed again.
 */
using System.Text;
using System.Text.Json;
using Confluent.Kafka;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.ExternalSources.Kafka;

/// <summary>
///     Background service that consumes messages from Kafka topics and publishes them
///     to the event bus as external events.
/// </summary>
public class KafkaConsumerService : BackgroundService
{
    private readonly KafkaConfiguration _config;
    private readonly ILogger<KafkaConsumerService> _logger;
    /// <summary>
    /// Filled once in the constructor. When two entries name the same topic, the last one's
    /// EventTypeId wins.
    /// </summary>
    private readonly Dictionary<string, long> _topicToEventTypeMapping = new();

    private readonly IServiceProvider _serviceProvider;

    public KafkaConsumerService(
        IServiceProvider serviceProvider,
        IOptions<KafkaConfiguration> config,
        ILogger<KafkaConsumerService> logger)
    {
        _serviceProvider = serviceProvider;
        _config = config.Value;
        _logger = logger;

        // Build topic to event type mapping
        foreach (var topic in _config.Topics) _topicToEventTypeMapping[topic.Name] = topic.EventTypeId;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (!_config.Enabled)
        {
            _logger.LogInformation("Kafka consumer is disabled in configuration");
            return;
        }

        if (_config.Topics.Count == 0)
        {
            _logger.LogWarning("Kafka consumer is enabled but no topics are configured");
            return;
        }

        _logger.LogInformation(
            "Kafka consumer started. Topics: [{Topics}], GroupId: {GroupId}",
            string.Join(", ", _config.Topics.Select(t => t.Name)),
            _config.GroupId);

        // AutoOffsetReset is parsed case-insensitively from the configured string. An unknown
        // value throws before the consumer exists, which ends the service.
        var consumerConfig = new ConsumerConfig
        {
            BootstrapServers = _config.BootstrapServers,
            GroupId = _config.GroupId,
            AutoOffsetReset = Enum.Parse<AutoOffsetReset>(_config.AutoOffsetReset, true),
            EnableAutoCommit = _config.EnableAutoCommit,
            SessionTimeoutMs = _config.SessionTimeoutMs,
            MaxPollIntervalMs = _config.MaxPollIntervalMs
        };

        // The error handler only logs, so errors reported this way never stop the consume loop.
        using var consumer = new ConsumerBuilder<string, string>(consumerConfig)
            .SetErrorHandler((_, e) => { _logger.LogError("Kafka error: {Reason}", e.Reason); })
            .Build();

        try
        {
            var topics = _config.Topics.Select(t => t.Name).ToList();
            consumer.Subscribe(topics);

            _logger.LogInformation("Subscribed to Kafka topics: [{Topics}]", string.Join(", ", topics));

            while (!stoppingToken.IsCancellationRequested)
                try
                {
                    // Blocks until a message arrives or the token is cancelled. Cancellation
                    // throws OperationCanceledException, which the catch below turns into a clean
                    // exit from the loop.
                    var consumeResult = consumer.Consume(stoppingToken);

                    if (consumeResult == null || consumeResult.IsPartitionEOF) continue;

                    try
                    {
                        await ProcessKafkaMessageAsync(consumeResult, stoppingToken);
                    }
                    catch (Exception) when (!_config.EnableAutoCommit && !stoppingToken.IsCancellationRequested)
                    {
                        // Applies only with manual commit and while not shutting down. Seek
                        // rewinds the partition to this message's offset, so the next Consume
                        // returns it again. The rethrow is logged by the general catch. A message
                        // that always fails is therefore retried indefinitely. With auto-commit
                        // on, the failure is logged and the consumer moves on.
                        consumer.Seek(consumeResult.TopicPartitionOffset);
                        throw;
                    }

                    // Runs only after a successful publish, or after the publish was skipped for
                    // an unmapped topic.
                    if (!_config.EnableAutoCommit) consumer.Commit(consumeResult);
                }
                catch (ConsumeException e)
                {
                    _logger.LogError(e, "Kafka consume error: {Error}", e.Error.Reason);
                }
                catch (OperationCanceledException)
                {
                    _logger.LogInformation("Kafka consumer is shutting down");
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error processing Kafka message");
                }
        }
        finally
        {
            // Close leaves the consumer group before the using statement disposes the consumer.
            consumer.Close();
            _logger.LogInformation("Kafka consumer stopped");
        }
    }

    private async Task ProcessKafkaMessageAsync(ConsumeResult<string, string> consumeResult,
        CancellationToken cancellationToken)
    {
        // Extract topic from the result
        var topic = consumeResult.Topic;

        // Get event type ID for this topic
        if (!_topicToEventTypeMapping.TryGetValue(topic, out var eventTypeId))
        {
            // The message is skipped without publishing. The caller still commits its offset, so
            // it is not consumed again.
            _logger.LogWarning("No EventTypeId mapping found for topic: {Topic}", topic);
            return;
        }

        // A scope is created for each message so that any scoped services behind the bus are
        // released after that message.
        using var scope = _serviceProvider.CreateScope();
        var eventBus = scope.ServiceProvider.GetRequiredService<IEventBus>();

        // Try to parse the value as JSON, otherwise use as string
        object? value = TryParseJson(consumeResult.Message.Value);

        // Create message wrapper that preserves Kafka metadata
        var messageWrapper = new
        {
            topic = consumeResult.Topic,
            partition = consumeResult.Partition.Value,
            offset = consumeResult.Offset.Value,
            key = consumeResult.Message.Key,
            value,
            timestamp = consumeResult.Message.Timestamp.UtcDateTime,
            headers = consumeResult.Message.Headers?.ToDictionary(
                h => h.Key,
                h => Encoding.UTF8.GetString(h.GetValueBytes()))
        };

        // Value holds either a parsed JsonElement, which is written as nested JSON, or the raw
        // string, which is written as a JSON string. Header bytes are decoded as UTF-8.
        var dataJson = JsonSerializer.Serialize(messageWrapper);

        // Create the event
        var metadata = new Dictionary<string, object>
        {
            ["source"] = "kafka_consumer",
            ["groupId"] = _config.GroupId,
            ["topicPartitionOffset"] = $"{topic}-{consumeResult.Partition}-{consumeResult.Offset}"
        };

        // Publish the event
        await eventBus.PublishCustomEventAsync(eventTypeId, dataJson, metadata, cancellationToken);

        _logger.LogInformation(
            "Kafka message published as event: Topic={Topic}, Partition={Partition}, Offset={Offset}",
            topic,
            consumeResult.Partition,
            consumeResult.Offset);
    }

    /// <summary>
    /// Null or whitespace comes back unchanged. Text that parses becomes a JsonElement; for
    /// example, "42" yields a number and {"a":1} yields an object. Text that does not parse, such
    /// as hello, stays a string.
    /// </summary>
    private object? TryParseJson(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return value;

        try
        {
            return JsonSerializer.Deserialize<JsonElement>(value);
        }
        catch
        {
            // Not valid JSON, return as string
            return value;
        }
    }
}
