using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
	[MasterVersion("3.2")]
	[DbContext(typeof(MasterDbContextPostgreSql))]
	[Migration("20260403065022_EventSubscriptions")]
	public partial class EventSubscriptions : Migration
	{
	}
}
