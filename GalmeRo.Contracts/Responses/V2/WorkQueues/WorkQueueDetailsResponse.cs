/*
 * Adds an int Id to the work queue fields inherited from TaskQueueApiModel.
 */
using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.WorkQueues
{
    public sealed class WorkQueueDetailsResponse : TaskQueueApiModel
    {
        /// <summary>
        /// Id kolejki zadań.
        /// </summary>
        public int Id { get; set; }
    }
}
