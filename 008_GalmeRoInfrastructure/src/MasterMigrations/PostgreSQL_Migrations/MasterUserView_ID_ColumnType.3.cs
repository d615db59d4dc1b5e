using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251205123234_MasterUserView_ID_ColumnType")]
    [MasterVersion("3.2")]
    public partial class MasterUserView_ID_ColumnType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The view is dropped before being recreated because PostgreSQL's CREATE OR REPLACE
            // VIEW cannot change an existing column's type, here "Id" going from integer to
            // bigint. The cast 0::BIGINT makes the placeholder column a 64-bit integer, and every
            // row reports 0.
            migrationBuilder.Sql(@"DROP VIEW IF EXISTS ""MasterUserView"";
CREATE OR REPLACE VIEW ""MasterUserView""
AS
SELECT u.""Id"" as ""UserId"",
    u.""UserName"" as ""UserName"",
    u.""Email"" as ""Email"",
    u.""LockoutEnabled"" as ""LockoutEnabled"",
    u.""LockoutEnd"" as ""LockoutEnd"",
    0::BIGINT as ""Id"" -- This is a placeholder to satisfy the IEntity interface
FROM ""AspNetUsers"" u;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This drops and recreates the view for the same reason, so that "Id" reverts to a
            // plain integer literal.
            migrationBuilder.Sql(@"DROP VIEW IF EXISTS ""MasterUserView"";
CREATE OR REPLACE VIEW ""MasterUserView""
AS
SELECT u.""Id"" as ""UserId"",
    u.""UserName"" as ""UserName"",
    u.""Email"" as ""Email"",
    u.""LockoutEnabled"" as ""LockoutEnabled"",
    u.""LockoutEnd"" as ""LockoutEnd"",
    0 as ""Id"" -- This is a placeholder to satisfy the IEntity interface
FROM ""AspNetUsers"" u;");
        }
    }
}
