/*
 * Registers AutoMapper maps from an EventLog entity to its read, edit and new model shapes, and
 * back from the new and edit models, flattening the custom event type's name and carrying the
 * handler logs along.
 */
using AutoMapper;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.EventHandling.Mappings;

public sealed class EventLogMappingProfile : Profile
{
	public EventLogMappingProfile()
	{
		// The custom type name is read only when a type is linked and stays null otherwise;
		// mapping HandlerLogs needs maps for its element types in the same configuration.
		this.CreateMap<EventLog, EventLogModel>()
			.ForMember(dest => dest.CustomEventTypeName, opt => opt.MapFrom(src => src.CustomEventType != null ? src.CustomEventType.Name : null))
			.ForMember(dest => dest.HandlerLogs, opt => opt.MapFrom(src => src.HandlerLogs));

		this.CreateMap<EventLog, EventLogModelEdit>()
			.ForMember(dest => dest.CustomEventTypeName, opt => opt.MapFrom(src => src.CustomEventType != null ? src.CustomEventType.Name : null))
			.ForMember(dest => dest.HandlerLogs, opt => opt.MapFrom(src => src.HandlerLogs));

		this.CreateMap<EventLog, EventLogModelNew>()
			.ForMember(dest => dest.CustomEventTypeName, opt => opt.MapFrom(src => src.CustomEventType != null ? src.CustomEventType.Name : null))
			.ForMember(dest => dest.HandlerLogs, opt => opt.MapFrom(src => src.HandlerLogs));

		this.CreateMap<EventLogModelNew, EventLog>();
		this.CreateMap<EventLogModelEdit, EventLog>();
	}
}
