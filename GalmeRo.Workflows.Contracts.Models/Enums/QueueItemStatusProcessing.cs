namespace GalmeRo.Workflows.Contracts.Models.Enums;
/// <summary>
/// Статус ПА, при котором автоматическое изменение статуса не выполняется.
/// Необходим для отображения в фильтре обработки списка элементов
/// </summary>
public enum QueueItemStatusProcessing
{
    /// <summary>
    /// Values match Processing and Processed in QueueItemStatus, so the two enums can be cast to
    /// each other for these members.
    /// </summary>
    Processing=1,
    Processed=2
}
