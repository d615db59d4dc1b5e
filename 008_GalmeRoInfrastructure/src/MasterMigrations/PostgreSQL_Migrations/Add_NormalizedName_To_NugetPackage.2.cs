using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [MasterVersion("3.2.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260609114450_Add_NormalizedName_To_NugetPackage")]
    /// <inheritdoc />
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
