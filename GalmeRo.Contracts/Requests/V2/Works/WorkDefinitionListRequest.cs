using Microsoft.AspNetCore.Mvc;

namespace GalmeRo.Contracts.Requests.V2.Works;

/// <summary>
/// Represents a request for searching and filtering work definitions based on a search term.
/// </summary>
public sealed class WorkDefinitionListRequest
{
    /// <summary>
    /// Gets or sets the search term used to filter work definitions. This can be null if no specific search term is provided.
    /// </summary>
    [FromQuery(Name = "searchTerm")]
    public string? SearchTerm { get; set; }

    /// <summary>
    /// Gets or sets the ID of the access group the work definitions are assigned to. This can be null if no filtering by access group ID is desired.
    /// </summary>
    [FromQuery(Name = "accessGroupId")]
    public long? AccessGroupId { get; set; }
}
