using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable
namespace GalmeRo.Infrastructure.MasterMigrations
{
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250716051457_Add_WorkflowSchema_Version_Field")]
    [MasterVersion("3.2")]
    public partial class Add_WorkflowSchema_Version_Field : Migration
    {
    }
}
