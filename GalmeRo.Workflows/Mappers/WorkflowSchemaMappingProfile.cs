/*
 * Defines AutoMapper maps from the stored workflow schema to contract and presentation models. The
 * schema and detail models get ActivitySequence by deserializing the stored Schema text, which
 * runs on every map, while list items take Status from LastStatus.
 */
namespace GalmeRo.Workflows.Mappers;

using AutoMapper;
using Contracts.Models.Schemas;
using Core.Data.Models;
using Core.Data.Serializers;
using Contracts.Models.Presentation;

internal class WorkflowSchemaMappingProfile : Profile
{
    public WorkflowSchemaMappingProfile()
    {
        /// Workflow mapping profile
        CreateMap<WorkflowSchema, WorkflowSchemaModel>()
            .ForMember(m => m.ActivitySequence, m => { m.MapFrom(p => WorkflowSchemaSerializer.Deserialize(p.Schema)); });
        CreateMap<WorkflowSchema, WorkflowDetails>()
            .ForMember(m => m.ActivitySequence, m => { m.MapFrom(p => WorkflowSchemaSerializer.Deserialize(p.Schema)); });
        // Base info relies on name matching only, with no schema deserialization.
        CreateMap<WorkflowSchema, WorkflowBaseInfo>();
        CreateMap<WorkflowSchema, WorkflowListItem>()
            .ForMember(m => m.Status, m => { m.MapFrom(p => p.LastStatus); });
    }
}
