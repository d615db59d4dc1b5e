using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.Works;

/// <summary>
/// Represents a DTO (Data Transfer Object) used to update an existing work definition in the EVVIVIO system.
/// The ID of the work definition is passed beside it.
/// </summary>
public sealed class WorkDefinitionUpdateRequest : WorkDefinitionApiModel
{
}
