using System.Collections.Generic;
using System.Text.Json.Serialization;
using System;
using GalmeRo.Contracts.Responses;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Contracts.Responses.V2.WorkItems
{
    /// <summary>
    /// Both members may be null or empty; a null item id means no queue item is tied to the
    /// message.
    /// </summary>
    public record class WorkItemResponseBase(long? WorkQueueItemId, string Message);
    /// <summary>
    /// SoftStopFlag defaults to null, so it is omitted by position when only the id and message are
    /// given.
    /// </summary>
    public record class SoftStopWorkItemResponse(long? WorkQueueItemId, string Message, bool? SoftStopFlag = null)
    : WorkItemResponseBase(WorkQueueItemId, Message);

    /// <summary>
    /// Adds Total beside the page of items, so Data.Count may be smaller than Total.
    /// </summary>
    public sealed class WorkItemListResponse : ListApiResponseBase<WorkItemListResponseItem>
    {
        /// <summary>
        /// Leaves Total at zero and Data as an empty list.
        /// </summary>
        public WorkItemListResponse()
        {
        }

        /// <summary>
        /// Total is the full match count and is not derived from the list length.
        /// </summary>
        public WorkItemListResponse(List<WorkItemListResponseItem> items, long total) : base(items)
        {
            Total = total;
        }

        /// <summary>
        /// Liczba wszystkich elemenetow
        /// </summary>
        public long Total { get; set; }
    }

    /// <summary>
    /// The nested members default to empty objects so clients can read their properties without
    /// null checks.
    /// </summary>
    public sealed class WorkItemListResponseItem
    {
        /// <summary>
        /// Id procesu.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Definicja procesu.
        /// </summary>
        public WorkItemsListResponseWorkDefinitionItem WorkDefinition { get; set; } = new();

        /// <summary>
        /// Definicja kolejki zadań.
        /// </summary>
        public WorkItemsListResponseQueueItem Queue { get; set; } = new();

        /// <summary>
        /// Definicja agenta.
        /// </summary>
        public WorkItemsListResponseAgentItem Agent { get; set; } = new();

        /// <summary>
        /// Wersja agenta.
        /// </summary>
        public string AgentVersion { get; set; } = string.Empty;

        /// <summary>
        /// Definicja UserLaunch.
        /// </summary>
        public WorkItemsListResponseUserLaunchItem UserLaunch { get; set; } = new();

        /// <summary>
        /// Typ startu procesu.
        /// </summary>
        public StartType StartType { get; set; }

        /// <summary>
        /// Status.
        /// </summary>
        public WorkStatus WorkStatus { get; set; }

        /// <summary>
        /// Czas dodania.
        /// </summary>
        public DateTime EntryTime { get; set; }

        /// <summary>
        /// Czas ostatniego uruchomienia procesu.
        /// </summary>
        public DateTime? LastStartTime { get; set; }

        /// <summary>
        /// Czas zakończenia procesu.
        /// </summary>
        public DateTime? ProcessEndTime { get; set; }

        /// <summary>
        /// Informacja o tym czy jest wysłana informacja o miękkim zatrzymaniu.
        /// </summary>
        public bool IsSoftStopActive { get; set; }
    }

    /// <summary>
    /// Only the id and name of the definition are carried.
    /// </summary>
    public sealed class WorkItemsListResponseWorkDefinitionItem
    {
        /// <summary>
        /// Id definicji procesu.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nazwa definicji procesu.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// Queue id is long here, unlike the int ids of the queue responses.
    /// </summary>
    public sealed class WorkItemsListResponseQueueItem
    {
        /// <summary>
        /// Id kolejki zadań.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nazwa kolejki zadań.
        /// </summary>
        public string Name { get; set; }
    }

    public sealed class WorkItemsListResponseAgentItem
    {
        /// <summary>
        /// Id agenta.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nazwa agenta.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// User id is a string, unlike the numeric ids of the other items.
    /// </summary>
    public sealed class WorkItemsListResponseUserLaunchItem
    {
        /// <summary>
        /// Id użytkownika.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Nazwa użytkownika.
        /// </summary>
        public string Name { get; set; }
    }
}
