using System.Collections.Generic;
using GalmeRo.Contracts.Responses;

namespace GalmeRo.Contracts.Responses.V2.WorkQueues
{
    /// <summary>
    /// Same constructor pair as the other list responses.
    /// </summary>
    public sealed class WorkQueueListResponse : ListApiResponseBase<WorkQueueListResponseItem>
    {
        /// <summary>
        /// Keeps Data as an empty list for deserialization.
        /// </summary>
        public WorkQueueListResponse()
        {
        }

        /// <summary>
        /// Passes the list on unchanged to the base type.
        /// </summary>
        public WorkQueueListResponse(List<WorkQueueListResponseItem> items) : base(items)
        {
        }
    }

    /// <summary>
    /// Id is int to match the queue details response.
    /// </summary>
    public sealed class WorkQueueListResponseItem
    {
        /// <summary>
        /// Id kolejki zadań.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Nazwa kolejki zadań.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Opis kolejki zadań.
        /// </summary>
        public string Description { get; set; }
    }
}
