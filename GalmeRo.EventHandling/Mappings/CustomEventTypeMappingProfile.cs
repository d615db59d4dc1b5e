/*
 * Configures AutoMapper conversions between the custom event type entity and its three model
 * shapes. Maps from the entity flatten the access group to its name and reduce subscriptions to a
 * count of active ones. Maps back to the entity copy the other members but leave the access group
 * and subscriptions unset, so those relations must be handled separately.
 */
using AutoMapper;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.EventHandling.Mappings;

public sealed class CustomEventTypeMappingProfile : Profile
{
    public CustomEventTypeMappingProfile()
    {
        // A missing access group gives a null name. The count includes only subscriptions with
        // IsActive set, so three subscriptions with two active give 2.
        CreateMap<CustomEventType, CustomEventTypeModel>()
            .ForMember(dest => dest.AccessGroupName, opt => opt.MapFrom(src => src.AccessGroup != null ? src.AccessGroup.Name : null))
            .ForMember(dest => dest.ActiveSubscriptionsCount, opt => opt.MapFrom(src => src.Subscriptions.Count(s => s.IsActive)));
            
        CreateMap<CustomEventType, CustomEventTypeModelEdit>()
            .ForMember(dest => dest.AccessGroupName, opt => opt.MapFrom(src => src.AccessGroup != null ? src.AccessGroup.Name : null))
            .ForMember(dest => dest.ActiveSubscriptionsCount, opt => opt.MapFrom(src => src.Subscriptions.Count(s => s.IsActive)));
            
        CreateMap<CustomEventType, CustomEventTypeModelNew>()
            .ForMember(dest => dest.AccessGroupName, opt => opt.MapFrom(src => src.AccessGroup != null ? src.AccessGroup.Name : null))
            .ForMember(dest => dest.ActiveSubscriptionsCount, opt => opt.MapFrom(src => src.Subscriptions.Count(s => s.IsActive)));
            
        CreateMap<CustomEventTypeModelNew, CustomEventType>()
            .ForMember(dest => dest.AccessGroup, opt => opt.Ignore())
            .ForMember(dest => dest.Subscriptions, opt => opt.Ignore());
            
        CreateMap<CustomEventTypeModelEdit, CustomEventType>()
            .ForMember(dest => dest.AccessGroup, opt => opt.Ignore())
            .ForMember(dest => dest.Subscriptions, opt => opt.Ignore());
    }
}
