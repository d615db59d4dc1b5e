/*
 * Read-only master version and agent RTSP values.
 */
namespace GalmeRo.Common.Services.Abstractions;

public interface IMasterPreferencesService
{
    string MasterVersion { get; }
    string AgentsRtsp { get; }
}
