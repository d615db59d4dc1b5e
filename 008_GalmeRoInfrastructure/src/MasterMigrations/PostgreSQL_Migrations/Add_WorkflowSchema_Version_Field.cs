using GalmeRo.Infrastructure.Attributes;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250716052021_Add_WorkflowSchema_Version_Field")]
    public partial class Add_WorkflowSchema_Version_Field : Migration
    {
    }
}
