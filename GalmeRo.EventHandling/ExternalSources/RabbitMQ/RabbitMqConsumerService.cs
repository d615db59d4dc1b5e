/*
 * Background service that listens on the configured RabbitMQ queues and republishes each delivery
 * as a custom event through IEventBus. ExecuteAsync returns at once when the service is disabled
 * or has no queues. Otherwise it loops over ConnectAndConsumeAsync, which opens a connection and
 * channel, declares and subscribes every queue, then waits until cancellation; a thrown error is
 * logged and retried after ReconnectDelaySeconds. The connection and channel fields are shared by
 * the retry loop, the message callbacks and Dispose. With AutoAck off, each message is acked after
 * a successful publish and nacked with requeue on failure.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using GalmeRo.EventHandling.Abstractions.Services;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace GalmeRo.EventHandling.ExternalSources.RabbitMQ;

using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Фоновый сервис для прослушивания сообщений из RabbitMQ
/// </summary>
public class RabbitMqConsumerService : BackgroundService
{
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<RabbitMqConsumerService> _logger;
    private readonly RabbitMqConfiguration _config;
    private IConnection? _connection;
    private IModel? _channel;
    /// <summary>
    /// Maps each queue name to its EventTypeId, built once in the constructor and only read
    /// afterwards.
    /// </summary>
    private readonly Dictionary<string, long> _queueToEventTypeMapping = new();

    public RabbitMqConsumerService(
        IServiceProvider serviceProvider,
        IOptions<RabbitMqConfiguration> config,
        ILogger<RabbitMqConsumerService> logger)
    {
        _serviceProvider = serviceProvider;
        _config = config.Value;
        _logger = logger;

        // Создание маппинга очередей на EventTypeId
        foreach (var queueConfig in _config.Queues)
        {
            // A duplicate queue name overwrites the earlier entry, so with two "orders" entries of
            // ids 1 and 2, "orders" maps to 2.
            _queueToEventTypeMapping[queueConfig.Name] = queueConfig.EventTypeId;
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Returning here ends ExecuteAsync without opening any connection.
        if (!_config.Enabled)
        {
            _logger.LogInformation("RabbitMQ consumer is disabled in configuration");
            return;
        }

        if (_config.Queues.Count == 0)
        {
            _logger.LogWarning("RabbitMQ consumer is enabled but no queues are configured");
            return;
        }

        _logger.LogInformation("RabbitMQ consumer started. Queues: [{Queues}], Host: {Host}:{Port}",
            string.Join(", ", _config.Queues.Select(q => q.Name)),
            _config.HostName,
            _config.Port);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                await ConnectAndConsumeAsync(stoppingToken);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in RabbitMQ consumer. Reconnecting in {Delay}s", _config.ReconnectDelaySeconds);
                // The delay observes stoppingToken, so shutdown cuts the wait short instead of
                // waiting out the full reconnect delay.
                await Task.Delay(TimeSpan.FromSeconds(_config.ReconnectDelaySeconds), stoppingToken);
            }
        }

        Disconnect();
        _logger.LogInformation("RabbitMQ consumer stopped");
    }

    private async Task ConnectAndConsumeAsync(CancellationToken cancellationToken)
    {
        // Automatic recovery lets the client library restore a dropped connection every 10 seconds
        // on its own; the outer loop only retries when an exception reaches it.
        var factory = new ConnectionFactory
        {
            HostName = _config.HostName,
            Port = _config.Port,
            UserName = _config.UserName,
            Password = _config.Password,
            VirtualHost = _config.VirtualHost,
            AutomaticRecoveryEnabled = true,
            NetworkRecoveryInterval = TimeSpan.FromSeconds(10)
        };

        // A retry closes the previous connection and channel before opening new ones.
        Disconnect();
        // Disconnect only closes, so the old objects are disposed here and cleared before the new
        // connection replaces them.
        _channel?.Dispose();
        _connection?.Dispose();
        _channel = null;
        _connection = null;
        _connection = factory.CreateConnection();
        // One channel carries every queue's consumer; the QoS set next uses global false, so
        // PrefetchCount limits unacknowledged deliveries per consumer.
        _channel = _connection.CreateModel();

        // Установка QoS для этого канала
        _channel.BasicQos(prefetchSize: 0, prefetchCount: _config.PrefetchCount, global: false);

        _logger.LogInformation("Connected to RabbitMQ: {Host}:{Port}", _config.HostName, _config.Port);

        // Подписка на все настроенные очереди
        foreach (var queueConfig in _config.Queues)
        {
            // Объявление очереди
            _channel.QueueDeclare(
                queue: queueConfig.Name,
                durable: queueConfig.Durable,
                exclusive: queueConfig.Exclusive,
                autoDelete: queueConfig.AutoDelete,
                arguments: null);

            // Each queue gets its own consumer, and the callback captures that queue's
            // configuration to name the source queue.
            var consumer = new EventingBasicConsumer(_channel);
            // Errors are caught inside the callback because an exception escaping the event
            // handler would not reach the retry loop.
            consumer.Received += async (model, ea) =>
            {
                try
                {
                    await ProcessRabbitMqMessageAsync(queueConfig.Name, ea, cancellationToken);

                    if (!_config.AutoAck)
                    {
                        _channel.BasicAck(ea.DeliveryTag, multiple: false);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error processing RabbitMQ message from queue: {Queue}", queueConfig.Name);
                    if (!_config.AutoAck)
                    {
                        // With requeue true the broker puts the message back, so a message that
                        // always fails is redelivered repeatedly with Redelivered set.
                        _channel.BasicNack(ea.DeliveryTag, multiple: false, requeue: true);
                    }
                }
            };

            // When AutoAck is true the broker treats each delivery as acknowledged as soon as it
            // is sent, so the callback neither acks nor nacks and a failed message is not
            // redelivered.
            _channel.BasicConsume(queue: queueConfig.Name, autoAck: _config.AutoAck, consumer: consumer);
            _logger.LogInformation("Subscribed to RabbitMQ queue: {Queue}", queueConfig.Name);
        }

        // Ожидание отмены
        await Task.Delay(Timeout.Infinite, cancellationToken);
    }

    /// <summary>
    /// Wraps one delivery and its AMQP properties in a JSON envelope and publishes it under the
    /// queue's EventTypeId.
    /// </summary>
    private async Task ProcessRabbitMqMessageAsync(string queueName, BasicDeliverEventArgs ea, CancellationToken cancellationToken)
    {
        // Получить EventTypeId для этой очереди
        if (!_queueToEventTypeMapping.TryGetValue(queueName, out var eventTypeId))
        {
            _logger.LogWarning("No EventTypeId mapping found for queue: {Queue}", queueName);
            // Returning normally means the caller still acks this message, so an unmapped message
            // is dropped rather than requeued.
            return;
        }

        // A new scope per message gives each publish its own scoped IEventBus and disposes its
        // dependencies afterwards.
        using var scope = _serviceProvider.CreateScope();
        var eventBus = scope.ServiceProvider.GetRequiredService<IEventBus>();

        // The body is decoded as UTF-8 whatever ContentEncoding says. In the envelope below, a
        // Timestamp of 0 becomes null, while a positive one is read as Unix seconds in UTC; byte[]
        // header values are decoded as UTF-8 and null values become empty strings.
        var body = Encoding.UTF8.GetString(ea.Body.ToArray());

        // Создание структурированных данных
        var eventData = new
        {
            Queue = queueName,
            DeliveryTag = ea.DeliveryTag,
            Exchange = ea.Exchange,
            RoutingKey = ea.RoutingKey,
            Redelivered = ea.Redelivered,
            RawMessage = TryParseJson(body),
            ContentType = ea.BasicProperties.ContentType,
            ContentEncoding = ea.BasicProperties.ContentEncoding,
            MessageId = ea.BasicProperties.MessageId,
            CorrelationId = ea.BasicProperties.CorrelationId,
            Timestamp = ea.BasicProperties.Timestamp.UnixTime > 0
                ? DateTimeOffset.FromUnixTimeSeconds(ea.BasicProperties.Timestamp.UnixTime).UtcDateTime
                : (DateTime?)null,
            Headers = ea.BasicProperties.Headers?.ToDictionary(
                h => h.Key,
                h => h.Value is byte[] bytes
                    ? Encoding.UTF8.GetString(bytes)
                    : h.Value?.ToString() ?? string.Empty)
        };

        var metadata = new Dictionary<string, object>
        {
            ["source"] = "rabbitmq_consumer",
            ["queueName"] = queueName,
            ["deliveryTag"] = ea.DeliveryTag
        };

        await eventBus.PublishCustomEventAsync(
            customEventTypeId: eventTypeId,
            eventData: JsonSerializer.Serialize(eventData),
            metadata: metadata,
            cancellationToken: cancellationToken);

        _logger.LogInformation(
            "RabbitMQ message published as event: Queue={Queue}, RoutingKey={RoutingKey}, DeliveryTag={DeliveryTag}",
            queueName,
            ea.RoutingKey,
            ea.DeliveryTag);
    }

    /// <summary>
    /// Returns a JsonElement when the text is valid JSON and the original string otherwise, so
    /// {"a":1} nests as an object in the envelope while "hello" stays a quoted string; blank text
    /// is returned unchanged.
    /// </summary>
    private object TryParseJson(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return value;

        try
        {
            return JsonSerializer.Deserialize<JsonElement>(value);
        }
        catch
        {
            return value;
        }
    }

    /// <summary>
    /// Closes without disposing and logs instead of throwing, so a failed close does not stop the
    /// next connection attempt.
    /// </summary>
    private void Disconnect()
    {
        try
        {
            _channel?.Close();
            _connection?.Close();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error disconnecting from RabbitMQ");
        }
    }

    /// <summary>
    /// The channel is closed before the connection, then both are disposed before the base class is
    /// disposed.
    /// </summary>
    public override void Dispose()
    {
        Disconnect();
        _channel?.Dispose();
        _connection?.Dispose();
        base.Dispose();
    }
}
