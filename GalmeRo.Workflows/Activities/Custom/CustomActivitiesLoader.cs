/*
 * Scans the CustomActivities folder under the application base directory for top-level DLLs. It
 * loads each DLL into a fresh collectible load context and collects its IActivityImplementation
 * types under that DLL's path. Every load call unloads the previous context before starting. If
 * the folder can't be reached, the result is empty. A failing DLL is logged and recorded, and the
 * scan continues with the rest. Registration is a separate step handed to the static registry.
 */
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.Extensions.Logging;
using GalmeRo.Workflows.Bootstrap;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Services.Contracts;

namespace GalmeRo.Workflows.Activities.Custom;

internal class CustomActivitiesLoader : ICustomActivitiesLoader
{
    private const string ACTIVITIES_FOLDER = "CustomActivities";
    /// <summary>
    /// Not readonly because each load call replaces it with a new context.
    /// </summary>
    private CustomActivityLoadContext _loadContext;
    private readonly ILogger<CustomActivitiesLoader> _logger;


    public CustomActivitiesLoader(ILogger<CustomActivitiesLoader> logger)
    {
        _loadContext = new CustomActivityLoadContext(ACTIVITIES_FOLDER);
        _logger = logger;
    }
    
    public CustomActivitiesLoadResult LoadActivitiesFromAssemblies()
    {
        // Unloading before replacing means each call starts with no assemblies loaded from the
        // folder.
        _loadContext.Unload();
        _loadContext = new CustomActivityLoadContext(ACTIVITIES_FOLDER);
        var result = new CustomActivitiesLoadResult();
        
        var dllDirPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ACTIVITIES_FOLDER);
        string[] dllPaths = [];

        // Creates the folder when absent; on any file-system error dllPaths stays empty and an
        // empty result is returned.
        try
        {
            if (!Directory.Exists(dllDirPath))
            {
                Directory.CreateDirectory(dllDirPath);
            }

            dllPaths = Directory.GetFiles(dllDirPath, "*.dll", SearchOption.TopDirectoryOnly);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Attempt to access to file system has failed. DLL path: {DllDirPath}", dllDirPath);
        }
        
        foreach (var path in dllPaths)
        {
            try
            {
                var typesInAssembly = LoadCustomActivitiesFromAssembly(path);

                // Compares full type names with types kept from DLLs earlier in this pass, so the
                // first DLL listed wins; e.g. if A.dll already yielded Ns.MyActivity, B.dll's
                // Ns.MyActivity is dropped while B.dll keeps its other types.
                var nameDuplicates = result.SuccessfullyLoadedActivities
                    .SelectMany(x => x.Value)
                    .Select(x => x.FullName)
                    .Intersect(typesInAssembly.Select(x => x.FullName))
                    .ToList();

                if (nameDuplicates.Count > 0)
                {
                    _logger.LogWarning("Duplicate activity implementation found in assembly {DllName}: {ImplementationTypes}", 
                        path, string.Join("; ", nameDuplicates));
                }
                
                // A DLL whose types are all duplicates or that has no activity types still gets an
                // entry, with an empty list.
                result.SuccessfullyLoadedActivities.Add(path, typesInAssembly.Where(x => !nameDuplicates.Contains(x.FullName)).ToList());
            }
            catch (Exception e)
            {
                // Any failure, including type-load errors thrown by GetTypes, marks only this path
                // as failed.
                _logger.LogError(e, "Attempt to load custom activity has failed. DLL name: {DllName}", path);
                result.FailedAssemblies.Add(path);
            } 
        }

        return result;
    }

    private List<Type> LoadCustomActivitiesFromAssembly(string path)
    {
        // Loads by file name only; the load context looks for that name as a .dll in its folder
        // and otherwise falls back to the default context.
        var name = new AssemblyName(Path.GetFileNameWithoutExtension(path));
        // Keeps every type assignable to IActivityImplementation, with no filter for abstract
        // types or interfaces.
        return _loadContext.LoadFromAssemblyName(name)
            .GetTypes()
            .Where(t => typeof(IActivityImplementation).IsAssignableFrom(t))
            .ToList();
    }
    
    /// <summary>
    /// Passes the types straight to the static registry; this class keeps no record of them.
    /// </summary>
    public void RegisterCustomActivities(List<Type> customActivityList)
    {
        CustomActivitiesRegistry.RegisterCustomActivityImplementations(customActivityList);
    }
}
