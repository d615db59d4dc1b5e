using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.Schedulers;

/// <summary>
/// Represents a DTO (Data Transfer Object) used to update an existing scheduler in the EVVIVIO system.
/// </summary>
public sealed class SchedulerUpdateRequest : SchedulerApiModel
{
    /// <summary>
    /// Gets or sets the unique identifier of the Scheduler to be updated.
    /// </summary>
    public int Id { get; set; }
}
