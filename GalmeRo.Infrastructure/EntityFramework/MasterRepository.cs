/*
 * Base repository whose context stays null until SetContext assigns it, so it must be set first.
 */
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.EntityFramework;

internal class MasterRepository
{
    protected MasterDbContextBase _dbContext = null!;

    public void SetContext(MasterDbContextBase context)
    {
        _dbContext = context;
    }
}
