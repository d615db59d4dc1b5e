/*
 * Detail response for a scheduler: the shared scheduler model plus its Id.
 */
using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Responses.V2.Schedulers;

public sealed class SchedulerDetailsResponse : SchedulerApiModel
{
    public int Id { get; set; }
}
