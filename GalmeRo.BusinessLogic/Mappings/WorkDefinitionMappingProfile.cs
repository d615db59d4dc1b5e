using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkDefinitions;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkParameters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Mappings;

public sealed class WorkDefinitionMappingProfile : Profile
{
    public WorkDefinitionMappingProfile()
    {
        CreateMap<WorkDefinition, WorkDefinitionModel>();

        // The reverse map copies only the link id: the linked RPA parameter is never built from the
        // incoming model.
        CreateMap<WorkDefinitionParameter, WorkParamModel>()
            .ReverseMap()
            .ForMember(dest => dest.RpaParameter, opt => opt.Ignore());

        // The edit model carries the agent values, because UpdateAsync drops the agent values
        // missing from it. Values are returned as stored.
        CreateMap<RpaParameter, RpaParameterModel>()
            .ForMember(dest => dest.AgentParameterList, opt => opt.MapFrom(src => src.AgentParameter));
        CreateMap<RpaParameter, RpaParameterModelEdit>()
            .ForMember(dest => dest.AgentParameterList, opt => opt.MapFrom(src => src.AgentParameter));
        CreateMap<AgentParameter, AgentRpaParameterModel>();

        // The kind follows the rule by which WorkService sends the parameters to an agent: an empty
        // Type or "data" takes the value from the linked RPA parameter, any other Type is a literal
        // text value.
        CreateMap<WorkDefinitionParameter, WorkItemParameter>()
            .ConstructUsing((src, _) => CreateWorkItemParameter(src))
            .ForMember(dest => dest.ParameterId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.ParameterName, opt => opt.MapFrom(src => src.Name))
            .ForMember(dest => dest.Value, opt => opt.MapFrom(src => src.ParameterValue))
            .ForMember(dest => dest.ParameterType, opt => opt.MapFrom(src => src.RpaParameter != null ? src.RpaParameter.Type : DataType.Text));
    }

    private static WorkItemParameter CreateWorkItemParameter(WorkDefinitionParameter parameter)
    {
        if (string.IsNullOrEmpty(parameter.Type) || parameter.Type == "data")
        {
            return new WorkItemDataParameter
            {
                DataId = parameter.RpaParameterId ?? 0,
                ValueSourceType = ParameterValueSourceType.Data
            };
        }

        return new WorkItemUserInputParameter { ValueSourceType = ParameterValueSourceType.UserInput };
    }
}
