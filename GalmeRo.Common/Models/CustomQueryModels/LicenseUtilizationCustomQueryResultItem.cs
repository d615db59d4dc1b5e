/*
 * Flat result shape that pairs a license usage record with its license entity, user and requester.
 * The four required members must be set in every object initializer, or the code does not compile.
 */
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.Models.CustomQueryModels;

public sealed class LicenseUtilizationCustomQueryResultItem
{
    public long Id { get; set; }
    public required string LicenseUid { get; set; }
    public required string LicenseName { get; set; }
    public required RobotLicense RobotLicense { get; set; }
    public required string UserId { get; set; }
    public LicenseRequester LicenseRequester { get; set; }
    public string WorkDefentionName { get; set; }
    public DateTime? UtilizeStartTime { get; set; }
    public DateTime? UtilizeEndTime { get; set; }
}
