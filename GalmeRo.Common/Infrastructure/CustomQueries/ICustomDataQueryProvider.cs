using GalmeRo.Common.Identity;

namespace GalmeRo.Common.Infrastructure.CustomQueries;

/// <summary>
/// List query over a result model; SetContext must be called before Query.
/// </summary>
public interface ICustomDataQueryProvider<TResultItem> where TResultItem : class
{
    void SetContext(IMasterDataBase dbContext, IMasterUser user);

    IQueryable<TResultItem> Query();
}
