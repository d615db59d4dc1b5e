using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    public partial class Add_Nuget_Entities : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "NugetApiKey");

            migrationBuilder.DropTable(
                name: "NugetAuthorLinks");

            migrationBuilder.DropTable(
                name: "NugetFile");

            migrationBuilder.DropTable(
                name: "NugetPackageDependency");

            migrationBuilder.DropTable(
                name: "NugetPackageType");

            migrationBuilder.DropTable(
                name: "NugetTagLinks");

            migrationBuilder.DropTable(
                name: "NugetTargetFramework");

            migrationBuilder.DropTable(
                name: "NugetAuthor");

            migrationBuilder.DropTable(
                name: "NugetTag");

            migrationBuilder.DropTable(
                name: "NugetPackage");

            migrationBuilder.DropTable(
                name: "NugetLicense");
        }
    }
}
