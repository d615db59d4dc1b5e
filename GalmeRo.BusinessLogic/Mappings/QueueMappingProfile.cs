using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkItem;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkQueues;
using GalmeRo.Common.Models.Entities;
using WorkItem = GalmeRo.Common.Models.Entities.WorkItem;

namespace GalmeRo.BusinessLogic.Mappings;

public sealed class QueueMappingProfile : Profile
{
    public QueueMappingProfile()
    {
        // The licence ids are read back from the links (loaded by the queue's default includes), so
        // an edit form saved unchanged keeps them: UpdateAsync removes the links missing from
        // RobotLicensesIds.
        CreateMap<WorkQueue, WorkQueueModel>()
            .ForMember(dest => dest.RobotLicensesIds, opt => opt.MapFrom(src => src.WorkQueueRobotLicenses != null
                ? src.WorkQueueRobotLicenses.Select(p => p.RobotLicenseId).ToList()
                : null));

        // The licence links of a new queue are inserted by CreateAsync itself.
        CreateMap<WorkQueueModelNew, WorkQueue>();

        CreateMap<DataQueueModelCreate, DataQueue>();

        // The old clone request names the item to clone by its Id.
        CreateMap<DataQueueItemModelClone, DataQueueItemModelCloneV2>()
            .ForMember(dest => dest.OriginalDataQueueItemId, opt => opt.MapFrom(src => src.Id));

        CreateMap<WorkItemModelCreate, WorkItem>();
    }
}
