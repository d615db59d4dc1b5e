using Microsoft.AspNetCore.Mvc;

namespace GalmeRo.Contracts.Requests.V2.SchedulerDefinitions;

/// <summary>
/// Represents a request for searching and filtering schedule definitions based on a search term.
/// </summary>
public sealed class ScheduleDefinitionListRequest
{
    /// <summary>
    /// Gets or sets the search term used to filter schedule definitions. This can be null if no specific search term is provided.
    /// </summary>
    [FromQuery(Name = "searchTerm")]
    public string? SearchTerm { get; set; }

    /// <summary>
    /// Gets or sets the ID used to filter schedule definitions depending on their access group. This can be null if no specific access group ID is provided.
    /// </summary>
    [FromQuery(Name = "accessGroupId")]
    public long? AccessGroupId { get; set; }
}
