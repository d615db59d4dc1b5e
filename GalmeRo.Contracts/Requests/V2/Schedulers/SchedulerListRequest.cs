using Microsoft.AspNetCore.Mvc;

namespace GalmeRo.Contracts.Requests.V2.Schedulers;

/// <summary>
/// Represents a request for searching and filtering schedulers based on a search term.
/// </summary>
public sealed class SchedulerListRequest
{
    /// <summary>
    /// Gets or sets the search term used to filter schedulers. This can be null if no specific search term is provided.
    /// </summary>
    [FromQuery(Name = "searchTerm")]
    public string? SearchTerm { get; set; }

    /// <summary>
    /// Gets or sets the ID of the access group the schedulers are assigned to. This can be null if no filtering by access group ID is desired.
    /// </summary>
    [FromQuery(Name = "accessGroupId")]
    public long? AccessGroupId { get; set; }
}
