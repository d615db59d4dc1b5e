using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.SchedulerDefinitions;

/// <summary>
/// Represents a DTO (Data Transfer Object) used to update an existing schedule definition in the EVVIVIO system.
/// </summary>
public sealed class ScheduleDefinitionUpdateRequest : ScheduleDefinitionApiModel
{
    /// <summary>
    /// Gets or sets the unique identifier of the scheduling definition to be updated.
    /// </summary>
    public long Id { get; set; }
}
