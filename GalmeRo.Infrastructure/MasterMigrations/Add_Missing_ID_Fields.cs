using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    // No SQL Server piece gives this migration's id: it is the PostgreSQL migration's id, which
    // sorts to the same place in this chain.
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20250812083503_Add_Missing_ID_Fields")]
    [MasterVersion("3.2")]
    public partial class Add_Missing_ID_Fields : Migration
    {
        /// <summary>
        /// Adds an Id column to the link tables and to EmployeeCard; the keys stay as they are.
        /// MasterUserView needs no change here: on SQL Server InitialView already gives it UserId
        /// and the placeholder Id.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // No generation strategy: existing rows get 0, and so do new rows unless the
            // application supplies a value.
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

            // Identity columns: SQL Server numbers the existing rows itself.
            migrationBuilder.AddColumn<long>(
                name: "Id",
                table: "AgentGroupAgent",
                type: "bigint",
                nullable: false)
                .Annotation("SqlServer:Identity", "1, 1");

            migrationBuilder.AddColumn<long>(
                name: "Id",
                table: "AccessGroupToUserGroup",
                type: "bigint",
                nullable: false)
                .Annotation("SqlServer:Identity", "1, 1");

            migrationBuilder.AddColumn<long>(
                name: "Id",
                table: "AccessGroupToAgentGroup",
                type: "bigint",
                nullable: false)
                .Annotation("SqlServer:Identity", "1, 1");
        }

        /// <summary>
        /// Dropping the columns discards their values; a later Up numbers the rows anew.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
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
        }
    }
}
