/*
 * Holds fixed, immutable default data: two warehouse settings, one language option per
 * LanguageOptions value, and one work queue. Each list is built once, when the class is first
 * used, and cannot be changed afterwards.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Idp.Entities;
using System.Collections.Immutable;
using System.Linq;

namespace GalmeRo.Infrastructure.EntityFramework;

/// <summary>
/// Each IdpLanguageOption takes its Id from the numeric value of a LanguageOptions member and its
/// Description from that member's name, so a member with value 3 yields Id 3.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Default setting for warehouses.
    /// </summary>
    public static readonly ImmutableList<WarehouseSetting> DefaultWarehouseSettings = [
        new WarehouseSetting
        {
            // Fixed Ids and a CreatedOn of the Unix epoch keep these entries identical on every
            // run instead of depending on the current time.
            Id = 1,
            CreatedOn = System.DateTime.UnixEpoch,
            Name = "Default db storage",
            Configuration = string.Empty,
            Type = GalmeRo.Common.Enums.WarehouseStatic.WarehouseProviderType.MasterDb,
        },
        new WarehouseSetting
        {
            Id = 2,
            CreatedOn = System.DateTime.UnixEpoch,
            Name = "Default local storage",
            Configuration = string.Empty,
            Path = string.Empty,
            Type = GalmeRo.Common.Enums.WarehouseStatic.WarehouseProviderType.LocalFileSystem,
        }
    ];

    /// <summary>
    /// Default language options for the IDP.
    /// </summary>
    public static readonly ImmutableList<IdpLanguageOption> IdpLanguageOptionsDictionary =
        System.Enum.GetValues<LanguageOptions>().Select(p => new IdpLanguageOption
        {
            Id = (long)p,
            Description = p.ToString()
        }).ToImmutableList();

    /// <summary>
    /// Default work queues.
    /// </summary>
    public static readonly ImmutableList<WorkQueue> DefaultWorkQueues = [
        new WorkQueue()
        {
            Id = 1,
            Name = "Default",
            Type = GalmeRo.Common.Models.Enums.WorkQueueType.Default
        }];
}
