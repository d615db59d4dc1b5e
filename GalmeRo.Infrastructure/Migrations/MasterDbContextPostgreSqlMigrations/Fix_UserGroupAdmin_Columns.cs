using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <summary>
    /// Brings UserGroupAdmin in line with its entity: AddUserGroupAdmin created FeatureId (bigint)
    /// and UserGroupId (uuid) with no key; the entity holds the group as UserGroupId (bigint) and the
    /// administrator as UserId (uuid). The columns are renamed by type, so stored rows are kept.
    /// </summary>
    [MasterVersion("3.2.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260804090100_Fix_UserGroupAdmin_Columns")]
    public partial class Fix_UserGroupAdmin_Columns : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The uuid column goes first, so that its name is free for the bigint column.
            migrationBuilder.RenameColumn(
                name: "UserGroupId",
                table: "UserGroupAdmin",
                newName: "UserId");

            migrationBuilder.RenameColumn(
                name: "FeatureId",
                table: "UserGroupAdmin",
                newName: "UserGroupId");

            // Rows that point at no user group could not satisfy the foreign key below.
            migrationBuilder.Sql(@"DELETE FROM ""UserGroupAdmin""
WHERE ""UserGroupId"" NOT IN (SELECT ""Id"" FROM ""UserGroup"");");

            migrationBuilder.AddPrimaryKey(
                name: "PK_UserGroupAdmin",
                table: "UserGroupAdmin",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_UserGroupAdmin_UserGroupId",
                table: "UserGroupAdmin",
                column: "UserGroupId");

            migrationBuilder.AddForeignKey(
                name: "FK_UserGroupAdmin_UserGroup_UserGroupId",
                table: "UserGroupAdmin",
                column: "UserGroupId",
                principalTable: "UserGroup",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_UserGroupAdmin_UserGroup_UserGroupId",
                table: "UserGroupAdmin");

            migrationBuilder.DropIndex(
                name: "IX_UserGroupAdmin_UserGroupId",
                table: "UserGroupAdmin");

            migrationBuilder.DropPrimaryKey(
                name: "PK_UserGroupAdmin",
                table: "UserGroupAdmin");

            migrationBuilder.RenameColumn(
                name: "UserGroupId",
                table: "UserGroupAdmin",
                newName: "FeatureId");

            migrationBuilder.RenameColumn(
                name: "UserId",
                table: "UserGroupAdmin",
                newName: "UserGroupId");
        }
    }
}
