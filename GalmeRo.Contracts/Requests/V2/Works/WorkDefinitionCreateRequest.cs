using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.Works;

/// <summary>
/// Represents a DTO (Data Transfer Object) used to create a new work definition in the EVVIVIO system.
/// </summary>
public sealed class WorkDefinitionCreateRequest : WorkDefinitionApiModel
{
}
