using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations;

[MasterVersion("3.2")]
[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(MasterDbContextMsSql))]
[Migration("20260323172001_Fix_TopTasksWidgetView_WorkStatus_Values")]
public partial class Fix_TopTasksWidgetView_WorkStatus_Values : Migration
{
}
