using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [MasterVersion("3.2")]
    [Migration("20250815131654_Add_IAuditableEntity_To_Scheduler_DataQueue_IdpProcess_Idp_template")]
    public partial class Add_IAuditableEntity_To_Scheduler_DataQueue_IdpProcess_Idp_template : Migration
    {
    }
}
