using System;
using System.Collections.Generic;
using GalmeRo.Contracts.Responses;

namespace GalmeRo.Contracts.Responses.V2.Works
{
    /// <summary>
    /// The parameterless constructor is used for deserialization and keeps Data as an empty list.
    /// </summary>
    public sealed class WorkListResponse : ListApiResponseBase<WorkListResponseItem>
    {
        public WorkListResponse()
        {
        }

        /// <summary>
        /// Passes the list on unchanged to the base type.
        /// </summary>
        public WorkListResponse(List<WorkListResponseItem> items) : base(items)
        {
        }
    }

    /// <summary>
    /// Agents and Status start as empty objects, so they are never null unless set to null; Project
    /// and Queue have no default and may be null.
    /// </summary>
    public sealed class WorkListResponseItem
    {
        /// <summary>
        /// Id procesu.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nazwa procesu.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Opis procesu.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Definicja projektu.
        /// </summary>
        public WorkListResponseProjectItem Project { get; set; }

        /// <summary>
        /// Definicja kolejki zadań.
        /// </summary>
        public WorkListResponseQueueItem Queue { get; set; }

        /// <summary>
        /// Id grupy dostępu.
        /// </summary>
        public long? AccessGroupId { get; set; }

        /// <summary>
        /// Informacja czy zwolnienie jest aktywne.
        /// </summary>
        public bool IsSoftStopActive { get; set; }

        /// <summary>
        /// Czas nastania statusu.
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// Czas zakończenia.
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// Agenci przypisani do procesu.
        /// </summary>
        public List<WorkListResponseAgentItem> Agents { get; set; } = new();

        /// <summary>
        /// Status procesu.
        /// </summary>
        public WorkListResponseStatusItem Status { get; set; } = new();
    }

    /// <summary>
    /// UsedVersion is a string, so its version format is not checked here.
    /// </summary>
    public sealed class WorkListResponseProjectItem
    {
        /// <summary>
        /// Id definicji projektu.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nazwa definicji projektu.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Wersja projektu.
        /// </summary>
        public string UsedVersion { get; set; }
    }

    /// <summary>
    /// Counts are int, while the queue id is long.
    /// </summary>
    public sealed class WorkListResponseQueueItem
    {
        /// <summary>
        /// Id kolejki zadań.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Nazwa kolejki zadań.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Liczba nowych elementów kolejki.
        /// </summary>
        public int NewElementsCount { get; set; }

        /// <summary>
        /// Liczba przetwarzanych elementów kolejki.
        /// </summary>
        public int ProcessingElementsCount { get; set; }
    }

    /// <summary>
    /// Only the id and name of each assigned agent are carried.
    /// </summary>
    public sealed class WorkListResponseAgentItem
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
    /// Status is free text, not an enum, so clients compare it as a string.
    /// </summary>
    public sealed class WorkListResponseStatusItem
    {
        /// <summary>
        /// Status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Czas wystąpienia statusu.
        /// </summary>
        public DateTime? StatusTime { get; set; }
    }

    /// <summary>
    /// DataType defaults to "Text" when not supplied.
    /// </summary>
    public sealed class WorkParamModel
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Links this parameter to an RPA parameter; null means no link.
        /// </summary>
        public long? RpaParameterId { get; set; }

        public string ParameterValue { get; set; }

        /// <summary>
        /// A missing value in the payload keeps this default instead of null.
        /// </summary>
        public string DataType { get; set; } = "Text";

        /// <summary>
        /// May be null even when RpaParameterId is set, since nothing here ties the two together.
        /// </summary>
        public WorkRpaParameterModel RpaParameter { get; set; }
    }

    /// <summary>
    /// Key is the only required member; validation fails when it is null or empty.
    /// </summary>
    public sealed class WorkRpaParameterModel
    {
        public long Id { get; set; }

        /// <summary>
        /// Type defaults to "Text" like DataType on WorkParamModel.
        /// </summary>
        public string Type { get; set; } = "Text";

        /// <summary>
        /// Required is checked by data-annotation validation, not by the serializer.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required]
        public string Key { get; set; }

        public string Description { get; set; }

        public string Value { get; set; }

        public long? AccessGroupId { get; set; }
    }
}
