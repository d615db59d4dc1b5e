/*
 * Serves as the shared base for custom query providers. The feature manager is fixed at
 * construction, while the database context and user are supplied per use through SetContext. Query
 * then wraps the subclass's QueryInternal result with ToSecureQuery for that user.
 */
using System.Linq;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using Microsoft.FeatureManagement;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal abstract class CustomDataQueryBase<TResultItem> : ICustomDataQueryProvider<TResultItem>
    where TResultItem : class
{
    protected IMasterDataBase _dbContext;
    protected IMasterUser _user;
    protected IFeatureManager _featureManager;

    protected CustomDataQueryBase(IFeatureManager featureManager)
    {
        _featureManager = featureManager;
    }
    /// <summary>
    /// Call this before Query. Until then _dbContext and _user are null, and the subclasses'
    /// QueryInternal reads _dbContext.
    /// </summary>
    public void SetContext(IMasterDataBase dbContext, IMasterUser user)
    {
        _dbContext = dbContext;
        _user = user;
    }
    public IQueryable<TResultItem> Query() => QueryInternal().ToSecureQuery(_user, _featureManager);

    protected abstract IQueryable<TResultItem> QueryInternal();
}
