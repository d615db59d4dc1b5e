using Microsoft.FeatureManagement;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class WorkDefinitionUiCustomDataQuery : CustomDataQueryBase<WorkDefinitionUiQueryResultItem>
{
    public WorkDefinitionUiCustomDataQuery(IFeatureManager featureManager)
    : base(featureManager)
    {
    }

    /// <summary>
    /// Start of the success period the current user chose for the work definition list, in UTC;
    /// null when there is no user, no setting or an unmapped period.
    /// </summary>
    private DateTime? GetSuccessPeriodThreshold()
    {
        string? userId = _user?.Id;

        if (string.IsNullOrEmpty(userId))
            return null;

        string listName = Sections.WorkDefinition.ToString();

        // Takes the first matching setting only; duplicate rows for one user and list are not
        // merged.
        PeriodExt? userPeriod = _dbContext.Set<TableSettings>()
            .Where(t => t.UserId == userId && t.ControllerName == listName)
            .Select(t => t.SuccessPeriod)
            .FirstOrDefault();

        if (!userPeriod.HasValue)
            return null;

        DateTime utcNow = DateTime.UtcNow;
        return userPeriod.Value switch
        {
            PeriodExt.Last1h       => utcNow.AddHours(-1),
            PeriodExt.Today        => DateTime.Today.ToUniversalTime(),
            PeriodExt.Last24h      => utcNow.AddDays(-1),
            PeriodExt.LastWeek     => utcNow.AddDays(-7),
            PeriodExt.LastMonth    => utcNow.AddDays(-30),
            _                      => null,
        };
    }
}
