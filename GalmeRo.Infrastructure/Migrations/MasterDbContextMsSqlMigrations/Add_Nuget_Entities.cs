/*
 * Reverts this migration by dropping eleven Nuget tables through EF Core's MigrationBuilder, one
 * call per table, in the order written.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations;

public partial class Add_Nuget_Entities : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // The link, file, dependency, type and framework tables are dropped first, so any foreign
        // keys they hold to the author, tag, package or license tables are gone before those
        // tables are dropped.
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

        // The last four drops are kept at the end because SQL Server rejects dropping a table that
        // a remaining foreign key still references.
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
