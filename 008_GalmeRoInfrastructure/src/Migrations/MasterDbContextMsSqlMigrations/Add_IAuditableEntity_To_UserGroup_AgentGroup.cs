using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    public partial class Add_IAuditableEntity_To_UserGroup_AgentGroup : Migration
    {
    }
}
