using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.Common.Models.Idp.BusinessLogic;
using GalmeRo.Common.Models.Idp.Entities;

namespace GalmeRo.BusinessLogic.Mappings;

public sealed class IdpTemplateMappingProfile : Profile
{
    public IdpTemplateMappingProfile()
    {
        // The template link of the samples is set through the template they are added to.
        CreateMap<IdpTemplateSampleViewModel, IdpTemplateSample>();
        CreateMap<IdpTemplateSampleModelCreate, IdpTemplateSample>();
    }
}
