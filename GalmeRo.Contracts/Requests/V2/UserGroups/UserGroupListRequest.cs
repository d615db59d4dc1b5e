using System.ComponentModel.DataAnnotations;

using Microsoft.AspNetCore.Mvc;

namespace GalmeRo.Contracts.Requests.V2.UserGroups;

/// <summary>
/// Represents a request to list user groups based on a search term.
/// </summary>
public sealed record UserGroupListRequest
{
    /// <summary>
    /// Gets or sets the search term used to filter user groups. This can be null if no specific search term is provided.
    /// </summary>
    [FromQuery(Name = "searchTerm")]
    public string? SearchTerm { get; set; }
}
