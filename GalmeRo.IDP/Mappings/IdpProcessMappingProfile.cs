using AutoMapper;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.IDP.Core.ViewModels;

namespace GalmeRo.IDP.Mappings;

public sealed class IdpProcessMappingProfile : Profile
{
    public IdpProcessMappingProfile()
    {
        CreateMap<IdpProcessCustomQueryResultItem, IdpProcessViewModel>();

        // The reverse map writes only Id, Name and TemplateId, so mapping onto a loaded process
        // keeps its other stored values.
        CreateMap<IdpProcess, IdpProcessInputModel>()
            .ReverseMap();

        // The stored status number is cast straight to the enum.
        CreateMap<IdpQueueCustomQueryResultItem, IdpQueueItemViewModel>()
            .ForMember(dest => dest.Status, opt => opt.MapFrom(src => (IdpQueueItemStatus?)src.Status));
    }
}
