using System.Reflection;
using System.Runtime.Loader;

namespace GalmeRo.Workflows.Activities.Custom;

/// <summary>
/// class provides Dll-loading capabilities by using specific AssemblyLoadContext capabilities
/// whole criminal idea of using microsoft assembly load context was to load dll from one directory where all custom activities are placed
/// and make the all dependencies refer into single point by using same DLL name for shared dependencies
/// </summary>
public sealed class CustomActivityLoadContext : AssemblyLoadContext
{
	/// <summary>
	/// Absolute path, resolved once from the application base directory.
	/// </summary>
	private readonly string _folderPath;

	/// <summary>
	/// creates a collectible load context, so the loaded assemblies can be unloaded later
	/// </summary>
	/// <param name="activitiesFolderName">name of the subfolder into activities from</param>
	public CustomActivityLoadContext(string activitiesFolderName) : base(isCollectible: true)
	{
		_folderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, activitiesFolderName);
	}

	/// <summary>
	/// load assembly without specified path, so the default implementation will look for
	/// both custom and default assembly load context
	/// </summary>
	/// <param name="assemblyName"></param>
	/// <returns></returns>
	protected override Assembly Load(AssemblyName assemblyName)
	{
		// A request with no name skips the folder lookup and goes straight to the default context.
		if (!string.IsNullOrEmpty(assemblyName.Name))
		{
			var assemblyPath = Path.Combine(_folderPath, assemblyName.Name) + ".dll";

			// A DLL in the folder takes precedence over the default context whenever the names
			// match, so a copy of a shared assembly placed there is loaded separately into this
			// context.
			if (File.Exists(assemblyPath))
			{
				//DLL are loaded through streams, so the files are not lockened
				using var fileStream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read);
				return LoadFromStream(fileStream);
			}
		}

		// Anything not found in the folder is resolved by the default context, which throws if it
		// cannot find it either.
		return Default.LoadFromAssemblyName(assemblyName);
	}
}
