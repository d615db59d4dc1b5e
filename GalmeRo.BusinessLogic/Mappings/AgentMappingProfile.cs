using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.BusinessLogic.Abstractions.Models.Host;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Mappings;

public sealed class AgentMappingProfile : Profile
{
    public AgentMappingProfile()
    {
        // The form fields below are kept on the agent's Detailed part, which must be loaded; without
        // it they keep their defaults. AccessGroupId, AgentGroupIds and DependentWorkDefinitions are
        // set by the list services after mapping.
        CreateMap<Agent, AgentModelEdit>()
            .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Detailed != null ? src.Detailed.Description : null))
            .ForMember(dest => dest.WithCredential, opt => opt.MapFrom(src => src.Detailed != null && src.Detailed.WithCredential))
            .ForMember(dest => dest.Login, opt => opt.MapFrom(src => src.Detailed != null ? src.Detailed.Login : null))
            .ForMember(dest => dest.Password, opt => opt.MapFrom(src => src.Detailed != null ? src.Detailed.Password : null))
            .ForMember(dest => dest.ScreenWidth, opt => opt.MapFrom(src => src.Detailed != null ? src.Detailed.ScreenWidth : null))
            .ForMember(dest => dest.ScreenHeight, opt => opt.MapFrom(src => src.Detailed != null ? src.Detailed.ScreenHeight : null))
            .ForMember(dest => dest.NotificationEmail, opt => opt.MapFrom(src => src.Detailed != null ? src.Detailed.NotificationEmail : null))
            .ForMember(dest => dest.NotificationStatuses, opt => opt.MapFrom(src => src.Detailed != null ? src.Detailed.NotificationStatuses : null));

        // AccessGroupId is taken from the host's facade by the list services after mapping.
        CreateMap<Host, HostModelEdit>();
    }
}
