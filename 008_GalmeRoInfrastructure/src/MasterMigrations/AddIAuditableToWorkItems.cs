using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [GalmeRo.Infrastructure.Attributes.MasterVersion("3.2")]
    [DbContext(typeof(GalmeRo.Infrastructure.Data.MasterDbContextMsSql))]
    [Migration("20250725104714_AddIAuditableToWorkItems")]
    public partial class AddIAuditableToWorkItems : Migration
    {
    }
}
