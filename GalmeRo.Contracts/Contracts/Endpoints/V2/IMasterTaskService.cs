using Microsoft.AspNetCore.Mvc;

using GalmeRo.Contracts.Requests.V2.Works;

using Refit;

namespace GalmeRo.Contracts.Contracts.Endpoints.V2;

/// <summary>
/// Refit client of the V2 API for work definitions (/api/v2/works).
/// </summary>
public interface IMasterTaskService
{
    /// <summary>
    /// Lists the work definitions that match the search term and access group.
    /// </summary>
    [Get("/api/v2/works")]
    Task<IActionResult> List([Query] WorkDefinitionListRequest request);

    /// <summary>
    /// Gets one work definition.
    /// </summary>
    [Get("/api/v2/works/{id}")]
    Task<IActionResult> GetById(long id);

    /// <summary>
    /// Creates a work definition.
    /// </summary>
    [Post("/api/v2/works")]
    Task<IActionResult> Create([Body] WorkDefinitionCreateRequest request, [Query] string fields);

    /// <summary>
    /// Updates the work definition with the given id.
    /// </summary>
    [Put("/api/v2/works/{id}")]
    Task<IActionResult> Update(long id, [Body] WorkDefinitionUpdateRequest request);

    /// <summary>
    /// Deletes a work definition.
    /// </summary>
    [Delete("/api/v2/works/{id}")]
    Task<IActionResult> Delete(long id);

    /// <summary>
    /// Starts a work definition.
    /// </summary>
    [Post("/api/v2/works/{id}/start")]
    Task<IActionResult> Start(long id);

    /// <summary>
    /// Stops a work definition.
    /// </summary>
    [Post("/api/v2/works/{id}/stop")]
    Task<IActionResult> Stop(long id);
}
