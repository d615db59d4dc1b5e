using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <inheritdoc />
	[MasterVersion("3.2")]
	[DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250818104924_Add_IAuditableEntity_To_UserGroup_AgentGroup")]
    public partial class Add_IAuditableEntity_To_UserGroup_AgentGroup : Migration
    {
    }
}
