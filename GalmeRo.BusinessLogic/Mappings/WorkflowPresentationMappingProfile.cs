using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models.Workflows;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.CustomQueries;
using GalmeRo.Workflows.Core.Data.Models;
using WorkflowBaseInfo = GalmeRo.Workflows.Contracts.Models.Presentation.WorkflowBaseInfo;
using WorkflowDetails = GalmeRo.Workflows.Contracts.Models.Presentation.WorkflowDetails;
using WorkflowListItem = GalmeRo.Common.ViewModels.Lists.WorkflowListItem;

namespace GalmeRo.BusinessLogic.Mappings;

public sealed class WorkflowPresentationMappingProfile : Profile
{
    public WorkflowPresentationMappingProfile()
    {
        // The grid row of the workflow list (the Workflows part maps the schema to its own
        // WorkflowListItem). LastStatusTime has no source and stays null.
        CreateMap<WorkflowSchema, WorkflowListItem>()
            .ForMember(dest => dest.AccessGroupName, opt => opt.MapFrom(src => src.AccessGroup != null ? src.AccessGroup.Name : null));

        CreateMap<WorkflowDetails, WorkflowModelEdit>();
        CreateMap<WorkflowBaseInfo, WorkflowModelDelete>();

        // A missing LastStatus becomes the default status.
        CreateMap<WorkflowModelNew, WorkflowSchemaModelCreate>();
        CreateMap<WorkflowModelEdit, WorkflowSchemaModelUpdate>();

        // The names follow the sort fields of WorkflowHistoryListService.MapOrder; the status is
        // converted by enum member name.
        CreateMap<WorkflowHistoryCustomQueryResultItem, WorkflowHistoryListItem>()
            .ForMember(dest => dest.WorkflowName, opt => opt.MapFrom(src => src.WorkflowSchemaName))
            .ForMember(dest => dest.IsWorkflowDeleted, opt => opt.MapFrom(src => src.IsWorkflowSchemaDeleted))
            .ForMember(dest => dest.Message, opt => opt.MapFrom(src => src.Comment));

        // User shows the name of the user who started the run; StartType is shown as its name.
        CreateMap<WorkflowLogCustomQueryResultItem, WorkflowLogListItem>()
            .ForMember(dest => dest.WorkflowName, opt => opt.MapFrom(src => src.WorkflowSchemaName))
            .ForMember(dest => dest.User, opt => opt.MapFrom(src => src.UserName));
    }
}
