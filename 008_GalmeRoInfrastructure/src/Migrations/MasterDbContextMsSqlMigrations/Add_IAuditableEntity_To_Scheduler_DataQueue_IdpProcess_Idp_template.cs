using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    public partial class Add_IAuditableEntity_To_Scheduler_DataQueue_IdpProcess_Idp_template : Migration
    {
    }
}
