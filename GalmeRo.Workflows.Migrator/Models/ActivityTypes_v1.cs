/*
 * Activity kinds in the 3.0 schema format. The 3.0→3.1 mapping handles all of them except
 * Undefined and Custom, which throw NotImplementedException.
 */
namespace GalmeRo.Workflows.Migrator.Models;

public enum ActivityTypes_v1
{
    Undefined,
    Start,
    Wait,
    Condition,
    RunWork,
    CheckWeekMonthDate,
    Counter,
    SetCounter,
    HttpRequest,
    ParallelExecution,
    ParseDictionary,
    QueueDistributor,
    Confirmation,
    EmailMonitoring,
    SendEmail,
    GetKafkaMessage,
    GetRabbitMqMessage,
    GetQueueElement,
    GetTelegramMessages,
    PushQueueElement,
    QueueTrigger,
    Custom
}
