using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

[MasterVersion("3.2")]
[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20251114173929_Add_UserId_UserName_StartType_To_WorkflowLog")]
public partial class Add_UserId_UserName_StartType_To_WorkflowLog : Migration
{
}
