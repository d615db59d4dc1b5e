using AutoMapper;

namespace GalmeRo.BusinessLogic.Mappings;

/// <summary>
///     Registers the AutoMapper profiles of the business services.
/// </summary>
public static class BusinessLogicMappingRegistration
{
    /// <summary>
    ///     Adds the profiles whose maps the business services' Map calls use.
    /// </summary>
    /// <param name="mc">The mapper configuration expression.</param>
    public static void RegisterBusinessLogicMappingProfiles(this IMapperConfigurationExpression mc)
    {
        mc.AddProfile(new AgentMappingProfile());
        mc.AddProfile(new ProjectMappingProfile());
        mc.AddProfile(new WorkflowPresentationMappingProfile());
        mc.AddProfile(new WorkDefinitionMappingProfile());
        mc.AddProfile(new QueueMappingProfile());
        mc.AddProfile(new RobotLicenseMappingProfile());
        mc.AddProfile(new SchedulerMappingProfile());
        mc.AddProfile(new IdpTemplateMappingProfile());
    }
}
