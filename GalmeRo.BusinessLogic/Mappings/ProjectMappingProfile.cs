using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Mappings;

public sealed class ProjectMappingProfile : Profile
{
    public ProjectMappingProfile()
    {
        // AccessGroupName stays null when the access group is not loaded or not set; the versions
        // map through the version map below.
        CreateMap<RpaProject, ProjectModelEdit>()
            .ForMember(dest => dest.AccessGroupName, opt => opt.MapFrom(src => src.AccessGroup != null ? src.AccessGroup.Name : null));

        // Description is the version's own description, the one UpdateVersionAsync writes back.
        // IsActive and PackageEntries are set by the caller.
        CreateMap<RpaProjectVersion, ProjectVersionModel>()
            .ForMember(dest => dest.ProjectName, opt => opt.MapFrom(src => src.Project != null ? src.Project.Name : null));

        CreateMap<RpaProjectTemplate, ProjectTemplateModelEdit>();

        // The template id and name are the counterparts of CastToTemplate/CastToTemplateVersions.
        CreateMap<RpaProjectTemplateVersion, ProjectTemplateVersionModel>()
            .ForMember(dest => dest.TemplateId, opt => opt.MapFrom(src => src.ProjectTemplateId))
            .ForMember(dest => dest.TemplateName, opt => opt.MapFrom(src => src.ProjectTemplate != null ? src.ProjectTemplate.Name : null));
    }
}
