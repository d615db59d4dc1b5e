/*
 * Describes a connected host; Version parses HostVersion again on each read and throws if it is
 * null or not a valid version.
 */
using NuGet.Versioning;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

public class ConnectedHostModel
{
    public Guid Id { get; set; }
    public long HostId { get; set; }
    public string HostVersion { get; set; }

    public NuGetVersion Version => NuGetVersion.Parse(HostVersion);
}
