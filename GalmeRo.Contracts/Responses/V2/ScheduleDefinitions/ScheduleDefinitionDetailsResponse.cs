/*
 * Detail response for a schedule definition: the shared model plus its Id.
 */
using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.ScheduleDefinitions;

public sealed class ScheduleDefinitionDetailsResponse : ScheduleDefinitionApiModel
{
    public int Id { get; set; }
}
