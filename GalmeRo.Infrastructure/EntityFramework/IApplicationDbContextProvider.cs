/*
 * Contract for handing out an ApplicationDbContextBase, synchronously or asynchronously.
 */
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.EntityFramework;

public interface IApplicationDbContextProvider
{
    public ApplicationDbContextBase GetContext();
    public Task<ApplicationDbContextBase> GetContextAsync();
}
