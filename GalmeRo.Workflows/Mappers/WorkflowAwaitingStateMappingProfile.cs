/*
 * Defines AutoMapper maps in both directions between the awaiting-state model and its stored item,
 * carrying the activity name between UniqueActivityName on the model and UniqueName on the item.
 */
namespace GalmeRo.Workflows.Mappers;

using AutoMapper;
using Core.Models.State;
using Core.Data.Models;
using Core.Data.Serializers;

internal class WorkflowAwaitingStateMappingProfile : Profile
{
    public WorkflowAwaitingStateMappingProfile()
    {
        /// Workflow mapping profile
        CreateMap<WorkflowAwaitingState, WorkflowAwaitingStateItem>()
            .ForMember(m => m.UniqueName, m => { m.MapFrom(p => p.UniqueActivityName); });
        CreateMap<WorkflowAwaitingStateItem, WorkflowAwaitingState>()
            .ForMember(m => m.UniqueActivityName, m => { m.MapFrom(p => p.UniqueName); });
    }
}
