using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations;

[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20251007142202_Add_StatusLog_To_WorkDefintion")]
[MasterVersion("3.2")]
public partial class Add_StatusLog_To_WorkDefintion : Migration
{

}
