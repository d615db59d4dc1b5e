using GalmeRo.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FeatureManagement;

namespace Master;

/// <summary>
/// The start's service registration, shared by Master's Program and the tests so both build the
/// same container.
/// </summary>
public static class MasterStartup
{
    public static IServiceCollection AddMaster(this IServiceCollection services, IConfiguration configuration)
    {
        MasterFeatureManager.InitializedFeatureManagement(configuration);
        services.AddFeatureManagement();
        return services;
    }
}
