using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace GalmeRo.Contracts.Responses
{
    /// <summary>
    /// Base response model for list endpoints.
    /// </summary>
    /// <typeparam name="TItem">Typ elementu listy.</typeparam>
    public abstract class ListApiResponseBase<TItem>
    {
        /// <summary>
        /// Starts with an empty list so Data is never null for a new instance.
        /// </summary>
        protected ListApiResponseBase()
        {
            Data = new List<TItem>();
        }

        /// <summary>
        /// Keeps the caller's list by reference, and a null argument leaves Data null.
        /// </summary>
        protected ListApiResponseBase(List<TItem> items)
        {
            Data = items;
        }

        /// <summary>
        /// The init accessor lets deserialization and initializers set Data once and no further
        /// writes afterward.
        /// </summary>
        [JsonInclude]
        public List<TItem> Data { get; init; }
    }
}
