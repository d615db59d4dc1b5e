using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260609115345_Add_NormalizedName_To_NugetPackage")]
    [MasterVersion("3.2.2")]
    public partial class Add_NormalizedName_To_NugetPackage : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
        }
    }
}
