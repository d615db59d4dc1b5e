/*
 * Contract for obtaining a master context, optionally for a given user instead of the default one.
 * RegisterDbFactory binds it to the configured provider's context.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Common.Identity;

namespace GalmeRo.Infrastructure.EntityFramework;

public interface IDbContextProvider
{
    public MasterDbContextBase GetContext(IMasterUser? customUser = null);
    public Task<MasterDbContextBase> GetContextAsync(IMasterUser? customUser = null);
}
