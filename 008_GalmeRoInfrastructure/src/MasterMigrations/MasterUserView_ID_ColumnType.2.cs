using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20251205123026_MasterUserView_ID_ColumnType")]
    public partial class MasterUserView_ID_ColumnType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The view is dropped and recreated rather than altered. GO ends the DROP batch,
            // because SQL Server requires CREATE VIEW to begin its own batch. CAST(0 AS BIGINT)
            // gives the placeholder Id column a 64-bit type instead of the int that a bare 0
            // produces.
            migrationBuilder.Sql(
                "DROP VIEW [dbo].[MasterUserView]\nGO\nCREATE VIEW [MasterUserView]\nAS\nSELECT\n    Id AS UserId, UserName, Email, LockoutEnabled, LockoutEnd,\n    CAST(0 AS BIGINT) AS Id -- This is a placeholder to satisfy the IEntity interface\n    FROM AspNetUsers");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Restores the earlier view, where the untyped literal 0 makes the Id column int
            // again.
            migrationBuilder.Sql(
                "DROP VIEW [dbo].[MasterUserView]\nGO\nCREATE VIEW [MasterUserView]\nAS\nSELECT\n    Id AS UserId, UserName, Email, LockoutEnabled, LockoutEnd,\n    0 AS Id -- This is a placeholder to satisfy the IEntity interface\n    FROM AspNetUsers");
        }
    }
}
