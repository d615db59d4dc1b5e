/*
 * An AutoMapper profile that converts event subscription entities to their model variants and
 * back. The entity stores the handler configuration as a JSON string, while the models hold it as
 * a dictionary. Mappings from entity to model flatten the custom event type and access group into
 * their names. Mappings from model to entity copy only the foreign key ids. Every JSON step uses a
 * newly built case-insensitive options object.
 */
using System.Collections.Generic;
using System.Text.Json;
using AutoMapper;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Contracts.Models;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.EventHandling.Mappings;

public sealed class EventSubscriptionMappingProfile : Profile
{
    public EventSubscriptionMappingProfile()
    {
        // A null navigation property gives a null name. An empty configuration string gives a null
        // dictionary, because this check runs before DeserializeConfiguration, whose own empty
        // case would return an empty dictionary.
        CreateMap<EventSubscription, EventSubscriptionModel>()
            .ForMember(dest => dest.CustomEventTypeName, opt => opt.MapFrom(src => src.CustomEventType != null ? src.CustomEventType.Name : null))
            .ForMember(dest => dest.HandlerConfiguration, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.HandlerConfiguration) ? null : DeserializeConfiguration(src.HandlerConfiguration)))
            .ForMember(dest => dest.AccessGroupName, opt => opt.MapFrom(src => src.AccessGroup != null ? src.AccessGroup.Name : null));

        CreateMap<EventSubscription, EventSubscriptionModelEdit>()
            .ForMember(dest => dest.CustomEventTypeName, opt => opt.MapFrom(src => src.CustomEventType != null ? src.CustomEventType.Name : null))
            .ForMember(dest => dest.HandlerConfiguration, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.HandlerConfiguration) ? null : DeserializeConfiguration(src.HandlerConfiguration)))
            .ForMember(dest => dest.AccessGroupName, opt => opt.MapFrom(src => src.AccessGroup != null ? src.AccessGroup.Name : null));

        CreateMap<EventSubscription, EventSubscriptionModelNew>()
            .ForMember(dest => dest.CustomEventTypeName, opt => opt.MapFrom(src => src.CustomEventType != null ? src.CustomEventType.Name : null))
            .ForMember(dest => dest.HandlerConfiguration, opt => opt.MapFrom(src => string.IsNullOrEmpty(src.HandlerConfiguration) ? null : DeserializeConfiguration(src.HandlerConfiguration)))
            .ForMember(dest => dest.AccessGroupName, opt => opt.MapFrom(src => src.AccessGroup != null ? src.AccessGroup.Name : null));
        
        // The navigation properties are ignored, so only the id columns link the related rows. A
        // null configuration is stored as an empty string, and the entity-to-model maps read that
        // back as null.
        CreateMap<EventSubscriptionModelNew, EventSubscription>()
            .ForMember(dest => dest.CustomEventTypeId, opt => opt.MapFrom(src => src.CustomEventTypeId))
            .ForMember(dest => dest.AccessGroupId, opt => opt.MapFrom(src => src.AccessGroupId))
            .ForMember(dest => dest.HandlerConfiguration, opt => opt.MapFrom(src => SerializeConfiguration(src.HandlerConfiguration)))
            .ForMember(dest => dest.CustomEventType, opt => opt.Ignore())
            .ForMember(dest => dest.AccessGroup, opt => opt.Ignore());
        
        CreateMap<EventSubscriptionModelEdit, EventSubscription>()
            .ForMember(dest => dest.CustomEventTypeId, opt => opt.MapFrom(src => src.CustomEventTypeId))
            .ForMember(dest => dest.AccessGroupId, opt => opt.MapFrom(src => src.AccessGroupId))
            .ForMember(dest => dest.HandlerConfiguration, opt => opt.MapFrom(src => SerializeConfiguration(src.HandlerConfiguration)))
            .ForMember(dest => dest.CustomEventType, opt => opt.Ignore())
            .ForMember(dest => dest.AccessGroup, opt => opt.Ignore());

        // The start handlers read their action parameters from the "actionParameters" entry of
        // the handler configuration.
        CreateMap<EventSubscriptionModelEdit, EventSubscriptionUpdateRequest>()
            .ForMember(dest => dest.ActionParameters, opt => opt.MapFrom(src => DeserializeActionParameters(src.HandlerConfiguration)));
    }

    /// <summary>
    /// A missing or null entry gives an empty list; the entry may be a JsonElement or an object.
    /// </summary>
    private static List<EventActionParameterModel> DeserializeActionParameters(Dictionary<string, object?>? configuration)
    {
        // A missing key and a stored null both give an empty list, so callers never receive null.
        if (configuration == null || !configuration.TryGetValue("actionParameters", out var actionParameters) || actionParameters == null)
        {
            return new List<EventActionParameterModel>();
        }

        // Writing the entry back to JSON and reading it as the typed list works for both shapes
        // the entry can take. A JSON null literal deserializes to null and falls back to an empty
        // list. Malformed parameter data throws JsonException.
        return JsonSerializer.Deserialize<List<EventActionParameterModel>>(JsonSerializer.Serialize(actionParameters), GetOptions())
               ?? new List<EventActionParameterModel>();
    }

    /// <summary>
    /// Because the value type is object, System.Text.Json fills the values with JsonElement
    /// instances rather than CLR types. Whitespace-only input returns an empty dictionary, and
    /// invalid JSON throws JsonException.
    /// </summary>
    private static Dictionary<string, object> DeserializeConfiguration(string? configurationJson)
    {
        if (string.IsNullOrWhiteSpace(configurationJson))
        {
            return new Dictionary<string, object>();
        }

        return JsonSerializer.Deserialize<Dictionary<string, object>>(configurationJson, GetOptions())
               ?? new Dictionary<string, object>();
    }

    /// <summary>
    /// Null gives an empty string rather than null. An empty dictionary serializes to "{}", which
    /// reads back as an empty dictionary, not null.
    /// </summary>
    private static string? SerializeConfiguration(Dictionary<string, object>? configuration)
    {
        if (configuration == null)
        {
            return string.Empty;
        }

        return JsonSerializer.Serialize(configuration, GetOptions());
    }
    
    /// <summary>
    /// Case-insensitivity affects only how JSON names match model properties such as those of
    /// EventActionParameterModel. It does not affect dictionary keys, so the "actionParameters"
    /// lookup depends on the dictionary's own comparer.
    /// </summary>
    private static JsonSerializerOptions GetOptions() => new()
    {
        PropertyNameCaseInsensitive = true
    };
}
