/*
 * Adds a long Id to the process fields inherited from WorkDefinitionApiModel.
 */
using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.Works
{
    public sealed class WorkDetailsResponse : WorkDefinitionApiModel
    {
        /// <summary>
        /// Id procesu.
        /// </summary>
        public long Id { get; set; }
    }
}
