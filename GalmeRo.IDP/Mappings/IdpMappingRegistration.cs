using AutoMapper;

namespace GalmeRo.IDP.Mappings;

/// <summary>
///     Registers the AutoMapper profiles of the IDP services.
/// </summary>
public static class IdpMappingRegistration
{
    /// <summary>
    ///     Adds the profiles whose maps the IDP services' Map calls use.
    /// </summary>
    /// <param name="mc">The mapper configuration expression.</param>
    public static void RegisterIdpMappingProfiles(this IMapperConfigurationExpression mc)
    {
        mc.AddProfile(new IdpProcessMappingProfile());
    }
}
