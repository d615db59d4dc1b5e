/*
 * Extends the Identity EF Core context with a password history table and exposes the current
 * master user, which is looked up lazily from the context's own service provider. The
 * provider-specific subclasses only forward their typed options to the shared protected
 * constructor.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Common.Identity;
using GalmeRo.Infrastructure.UserAuth;

namespace GalmeRo.Infrastructure.Data;

public class ApplicationDbContextBase : IdentityDbContext
{
	private IMasterUser _user;

	public IMasterUser User
	{
		// The user is resolved on the first read and then cached. Setting it to null makes the
		// next read look it up again.
		get => _user ??= this.GetService<IMasterUser>();
		set => _user = value;
	}

	public DbSet<PasswordHistory> PasswordHistories => Set<PasswordHistory>();

	public ApplicationDbContextBase(DbContextOptions<ApplicationDbContextBase> options) : base(options)
	{
	}

	protected ApplicationDbContextBase(DbContextOptions options): base(options)
	{
	}

	protected override void OnModelCreating(ModelBuilder builder)
	{
		base.OnModelCreating(builder);

		// With this composite key, a user can have only one history row per Date value.
		builder.Entity<PasswordHistory>()
			.HasKey(e => new { e.UserId, e.Date });
		// The history belongs to the Identity user (AspNetUsers); MasterAppUser is only the master
		// context's view of that table.
		builder.Entity<PasswordHistory>().Ignore(e => e.User);
		builder.Entity<PasswordHistory>()
			.HasOne<IdentityUser>().WithMany().HasForeignKey(e => e.UserId);
	}
}

public class ApplicationDbContextMsSql : ApplicationDbContextBase
{
	public ApplicationDbContextMsSql(DbContextOptions<ApplicationDbContextMsSql> options) : base(options)
	{
	}
}

public class ApplicationDbContextPostgreSql : ApplicationDbContextBase
{
	public ApplicationDbContextPostgreSql(DbContextOptions<ApplicationDbContextPostgreSql> options) : base(options)
	{
	}
}
