namespace GalmeRo.EventHandling.ExternalSources.RabbitMQ;

/// <summary>
/// Конфигурация для RabbitMQ consumer
/// </summary>
public class RabbitMqConfiguration
{
    /// <summary>
    /// Хост RabbitMQ
    /// </summary>
    public string HostName { get; set; } = "localhost";

    /// <summary>
    /// Порт RabbitMQ
    /// </summary>
    public int Port { get; set; } = 5672;

    /// <summary>
    /// Имя пользователя
    /// </summary>
    public string UserName { get; set; } = "guest";

    /// <summary>
    /// Пароль
    /// </summary>
    public string Password { get; set; } = "guest";

    /// <summary>
    /// Виртуальный хост
    /// </summary>
    public string VirtualHost { get; set; } = "/";

    /// <summary>
    /// Очереди для прослушивания
    /// </summary>
    public List<RabbitMqQueueConfiguration> Queues { get; set; } = new();

    /// <summary>
    /// Включить consumer
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Prefetch count
    /// </summary>
    public ushort PrefetchCount { get; set; } = 10;

    /// <summary>
    /// AutoAck
    /// </summary>
    public bool AutoAck { get; set; }

    /// <summary>
    /// Таймаут переподключения
    /// </summary>
    public int ReconnectDelaySeconds { get; set; } = 5;
}

/// <summary>
/// Конфигурация очереди RabbitMQ
/// </summary>
public class RabbitMqQueueConfiguration
{
    /// <summary>
    /// Имя очереди
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// ID типа события, в который преобразуются сообщения из этой очереди
    /// </summary>
    public long EventTypeId { get; set; }

    /// <summary>
    /// Durable (сохранять после перезапуска RabbitMQ)
    /// </summary>
    public bool Durable { get; set; } = true;

    /// <summary>
    /// Exclusive (доступ только для этого соединения, удаляется после закрытия)
    /// </summary>
    public bool Exclusive { get; set; }

    /// <summary>
    /// AutoDelete (удаляется когда все consumers отключены)
    /// </summary>
    public bool AutoDelete { get; set; }
}
