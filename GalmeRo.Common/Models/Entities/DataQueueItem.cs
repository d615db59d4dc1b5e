/*
 * Represents one item of a data queue with its status, timing, retry, error and SLA fields and its
 * attached files. InputData is a JSON object string that UpdateInputData merges new keys into, and
 * SetFinalizationData records the final status and total lifetime. RowVersion is a concurrency
 * token, so two updates to the same item that overlap raise a conflict instead of one silently
 * overwriting the other.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;
using System.Text.Json;

namespace GalmeRo.Common.Models.Entities;

public class DataQueueItem : IEntity
{
    [Key]
    public long Id { get; set; }

    public long DataQueueId { get; set; }
    public DataQueue Queue { get; set; } = null!;
    public QueueItemStatus Status { get; set; }
    public DateTime CreationTime { get; set; }
    public DateTime? ProcessEndTime { get; set; }
    public string? Data { get; set; }
    public int Priority { get; set; } = 0;
    public DateTime? PostponeDate { get; set; }
    public DateTime? DeadlineDate { get; set; }

    [MaxLength(2048)]
    public string? Comment { get; set; }

    [MaxLength(2048)]
    public string? Reference { get; set; }
    public QueueItemErrorType? ErrorType { get; set; }

    [MaxLength(2048)]
    public string? ErrorComment { get; set; }
    public string? ErrorDetails { get; set; }
    public int? CurrentRetryNumber { get; set; }
    public DateTime? LastRetryTime { get; set; }
    public DateTime? ProcessStartTime { get; set; }
    public string? InputData { get; set; }
    public string? OutputData { get; set; }
    public string Table { get; set; }

    /// <summary>
    /// Время жизни очереди = ProcessEndTime - CreationTime
    /// </summary>
    public double? DurationTotal { get; set; }

    /// <summary>
    /// Время выполнения очереди = ProcessEndTime - ProcessStartTime
    /// </summary>
    public double? DurationProcess { get; set; }
    public int? SlaTotal { get; set; }
    public bool SlaTotalFailed { get; set; }
    public List<DataQueueItemAttachmentFile> AttachmentFiles { get; set; } = [];
    [Timestamp]
    public byte[]? RowVersion { get; set; }

    public void UpdateInputData(Dictionary<string, object>? data)
    {
        // Empty stored input, or JSON that deserializes to null, starts from an empty dictionary;
        // stored text that is not valid JSON makes Deserialize throw.
        var inputData = !string.IsNullOrEmpty(InputData)
            ? JsonSerializer.Deserialize<Dictionary<string, object>>(InputData) ?? new Dictionary<string, object>()
            : new Dictionary<string, object>();

        if (data is null)
        {
            // A null argument still rewrites InputData, so empty input becomes "{}".
            InputData = JsonSerializer.Serialize(inputData);
            return;
        }
        
        foreach (var item in data)
        {
            // Existing keys are overwritten and new ones added; for example {"a":1} merged with
            // a=2, b=3 becomes {"a":2,"b":3}.
            if (!inputData.TryAdd(item.Key, item.Value))
            {
                inputData[item.Key] = item.Value;
            }
        }
        InputData = JsonSerializer.Serialize(inputData);
    }
    public void SetFinalizationData(QueueItemStatus status, DateTime time)
    {
        Status = status;
        ProcessEndTime = time;
        // Lifetime in seconds from creation to the given time; an item created at 10:00:00 and
        // finished at 10:01:30 gives 90. DurationProcess is not set here.
        DurationTotal = (time - CreationTime).TotalSeconds;
    }
}
