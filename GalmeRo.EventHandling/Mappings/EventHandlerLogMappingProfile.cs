/*
 * Registers AutoMapper maps that turn an EventHandlerLog entity into its read, edit and new model
 * shapes, each copying the linked subscription's name and handler type onto flat fields, and maps
 * the new and edit models back onto the entity.
 */
using AutoMapper;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.EventHandling.Mappings;

public sealed class EventHandlerLogMappingProfile : Profile
{
	public EventHandlerLogMappingProfile()
	{
		this.CreateMap<EventHandlerLog, EventHandlerLogModel>()
			.ForMember(dest => dest.EventSubscriptionName, opt => opt.MapFrom(src => src.EventSubscription.Name))
			.ForMember(dest => dest.HandlerType, opt => opt.MapFrom(src => src.EventSubscription.HandlerType));

		this.CreateMap<EventHandlerLog, EventHandlerLogModelEdit>()
			.ForMember(dest => dest.EventSubscriptionName, opt => opt.MapFrom(src => src.EventSubscription.Name))
			.ForMember(dest => dest.HandlerType, opt => opt.MapFrom(src => src.EventSubscription.HandlerType));

		this.CreateMap<EventHandlerLog, EventHandlerLogModelNew>()
			.ForMember(dest => dest.EventSubscriptionName, opt => opt.MapFrom(src => src.EventSubscription.Name))
			.ForMember(dest => dest.HandlerType, opt => opt.MapFrom(src => src.EventSubscription.HandlerType));

		// These reverse maps set no member rules, so they rely only on AutoMapper matching
		// property names.
		this.CreateMap<EventHandlerLogModelNew, EventHandlerLog>();
		this.CreateMap<EventHandlerLogModelEdit, EventHandlerLog>();
	}
}
