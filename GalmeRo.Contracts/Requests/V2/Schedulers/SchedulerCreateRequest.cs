using System.ComponentModel.DataAnnotations;

using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.Schedulers;

/// <summary>
/// Represents a DTO (Data Transfer Object) used to create a new scheduler in the EVVIVIO system.
/// </summary>
public sealed class SchedulerCreateRequest : SchedulerApiModel
{
}
