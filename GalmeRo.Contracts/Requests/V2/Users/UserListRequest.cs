using Microsoft.AspNetCore.Mvc;

namespace GalmeRo.Contracts.Requests.V2.Users;

/// <summary>
/// Represents a request for searching and filtering users based on a search term.
/// </summary>
public class UserListRequest
{
    /// <summary>
    /// Gets or sets the search term used to filter users. This can be null if no specific search term is provided.
    /// </summary>
    [FromQuery(Name = "searchTerm")]
    public string? SearchTerm { get; set; }
}
