using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;
using GalmeRo.BusinessLogic.Abstractions.Models.ScheduleTypes;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Mappings;

public sealed class SchedulerMappingProfile : Profile
{
    public SchedulerMappingProfile()
    {
        // Same fields as SchedulerService builds by hand; ScheduleType is not filled.
        CreateMap<Scheduler, SchedulerModelEdit>();
        CreateMap<SchedulerModelCreate, Scheduler>();

        // The dependent schedulers are keyed by id with the id as text, as elsewhere for
        // schedulers; Schedulers must be loaded.
        CreateMap<ScheduleDefinition, ScheduleDefinitionModelEdit>()
            .ForMember(dest => dest.DependentSchedulers, opt => opt.MapFrom(src => src.Schedulers != null
                ? src.Schedulers.ToDictionary(k => k.Id, v => v.Id.ToString())
                : new Dictionary<long, string>()));
        CreateMap<ScheduleDefinitionModelCreate, ScheduleDefinition>();
    }
}
