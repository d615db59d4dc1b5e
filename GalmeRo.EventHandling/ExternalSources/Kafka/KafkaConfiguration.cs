/*
 * Holds Kafka consumer settings: broker address, consumer group, offset and session options, and
 * the topics to read, each mapped to the event type id its messages become. Enabled defaults to
 * false, so consumption stays off unless configured.
 */
namespace GalmeRo.EventHandling.ExternalSources.Kafka;

public class KafkaConfiguration
{
    public string BootstrapServers { get; set; } = "localhost:9092";
    public string GroupId { get; set; } = "evvivio-master-event-handler";
    public List<KafkaTopicConfiguration> Topics { get; set; } = new();
    public bool Enabled { get; set; } // Включить/выключить Kafka consumer
    public string AutoOffsetReset { get; set; } = "Latest"; // Latest или Earliest
    public bool EnableAutoCommit { get; set; } = true;
    public int SessionTimeoutMs { get; set; } = 10000;
    public int MaxPollIntervalMs { get; set; } = 300000;
}

public class KafkaTopicConfiguration
{
    public string Name { get; set; } = string.Empty; // имя топика
    public long EventTypeId { get; set; } // ID типа события, в который преобразуются сообщения
}
