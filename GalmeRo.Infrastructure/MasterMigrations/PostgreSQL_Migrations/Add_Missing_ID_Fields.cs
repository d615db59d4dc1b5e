/*
 * Entity Framework Core migration for the PostgreSQL master database. It gives five tables a
 * non-nullable bigint Id column and rebuilds MasterUserView so the user key moves to UserId and a
 * constant Id column is added. Down drops the same five columns and restores the earlier view
 * shape. In both directions, the view is dropped before it is created again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20250812083503_Add_Missing_ID_Fields")]
[MasterVersion("3.2")]
public partial class Add_Missing_ID_Fields : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Existing rows in UserGroupUser and EmployeeCard receive the default 0, because these two
        // columns carry no value-generation annotation; for example, three existing rows would all
        // hold Id 0.
        migrationBuilder.AddColumn<long>(
            name: "Id",
            table: "UserGroupUser",
            type: "bigint",
            nullable: false,
            defaultValue: 0L);

        migrationBuilder.AddColumn<long>(
            name: "Id",
            table: "EmployeeCard",
            type: "bigint",
            nullable: false,
            defaultValue: 0L);

        // This column and the next two are marked identity by default, so PostgreSQL generates
        // their values on insert when none is supplied.
        migrationBuilder.AddColumn<long>(
            name: "Id",
            table: "AgentGroupAgent",
            type: "bigint",
            nullable: false,
            defaultValue: 0L)
            .Annotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

        migrationBuilder.AddColumn<long>(
            name: "Id",
            table: "AccessGroupToUserGroup",
            type: "bigint",
            nullable: false,
            defaultValue: 0L)
            .Annotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

        migrationBuilder.AddColumn<long>(
            name: "Id",
            table: "AccessGroupToAgentGroup",
            type: "bigint",
            nullable: false,
            defaultValue: 0L)
            .Annotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.IdentityByDefaultColumn);

        // Update MasterUserView to include the missing Id field
        migrationBuilder.Sql(@"DROP VIEW ""MasterUserView""");

        // The drop above is needed because CREATE OR REPLACE VIEW cannot rename existing view
        // columns, and here the first column changes from Id to UserId. The appended Id is the
        // literal 0, so every row of the view reports Id 0.
        migrationBuilder.Sql(@"CREATE OR REPLACE VIEW ""MasterUserView""
AS
SELECT u.""Id"" as ""UserId"",
    u.""UserName"" as ""UserName"",
    u.""Email"" as ""Email"",
    u.""LockoutEnabled"" as ""LockoutEnabled"",
    u.""LockoutEnd"" as ""LockoutEnd"",
    0 as ""Id"" -- This is a placeholder to satisfy the IEntity interface
FROM ""AspNetUsers"" u;");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping these columns discards any Id values stored in them.
        migrationBuilder.DropColumn(
            name: "Id",
            table: "UserGroupUser");

        migrationBuilder.DropColumn(
            name: "Id",
            table: "EmployeeCard");

        migrationBuilder.DropColumn(
            name: "Id",
            table: "AgentGroupAgent");

        migrationBuilder.DropColumn(
            name: "Id",
            table: "AccessGroupToUserGroup");

        migrationBuilder.DropColumn(
            name: "Id",
            table: "AccessGroupToAgentGroup");

        // Revert the MasterUserView view back to its original state
        migrationBuilder.Sql(@"DROP VIEW ""MasterUserView""");

        // Restores the user key as the view's Id column with no UserId column, matching the shape
        // that Up replaced.
        migrationBuilder.Sql(@"CREATE OR REPLACE VIEW ""MasterUserView""
AS
SELECT u.""Id"" as ""Id"",
    u.""UserName"" as ""UserName"",
    u.""Email"" as ""Email"",
    u.""LockoutEnabled"" as ""LockoutEnabled"",
    u.""LockoutEnd"" as ""LockoutEnd""
FROM ""AspNetUsers"" u;");
    }
}
