using System.ComponentModel.DataAnnotations;

using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.SchedulerDefinitions;

/// <summary>
/// Represents a DTO (Data Transfer Object) used to create a new schedule definition in the EVVIVIO system.
/// </summary>
public sealed class ScheduleDefinitionCreateRequest : ScheduleDefinitionApiModel
{
}
