using Microsoft.Extensions.Configuration;

namespace GalmeRo.Common.AppConfiguration
{
	public static class AppConfiguration
	{
		/// <summary>
		/// Later sources override earlier ones: the machine file overrides unprefixed environment
		/// variables, and EVVIVIO_-prefixed variables override everything.
		/// </summary>
		public static IConfiguration GetAppConfiguration()
		{
			// Falls back to MachineName when COMPUTERNAME is unset, as on non-Windows hosts.
			var computerName = Environment.GetEnvironmentVariable("COMPUTERNAME");
			if (string.IsNullOrWhiteSpace(computerName))
			{
				computerName = Environment.MachineName;
			}

			return new ConfigurationBuilder()
				.SetBasePath(Directory.GetCurrentDirectory())
				.AddJsonFile($"appsettings.json", true, true)
				.AddEnvironmentVariables()
				.AddJsonFile($"appsettings.{computerName}.json", true)
				.AddEnvironmentVariables("EVVIVIO_")
				.Build();
		}
	}
}
