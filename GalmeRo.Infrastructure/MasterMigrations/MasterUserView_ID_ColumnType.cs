/*
 * EF Core migration that redefines MasterUserView over AspNetUsers so its placeholder Id column
 * has type BIGINT, and reverts it to an int literal on rollback. Both directions drop the view and
 * recreate it with the same columns.
 */
#nullable enable
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations;


[MasterVersion("3.2")]
[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20251205123026_MasterUserView_ID_ColumnType")]
public partial class MasterUserView_ID_ColumnType : Migration
{
    /// <summary>
    /// Casting 0 to BIGINT makes the view's Id column bigint; a bare 0 literal would be typed int
    /// by SQL Server. Every row gets Id 0, and the user key appears as UserId.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // GO splits the script into batches, since CREATE VIEW must start its own batch. DROP VIEW
        // has no IF EXISTS, so it fails if the view is absent.
        migrationBuilder.Sql("""
                             DROP VIEW [dbo].[MasterUserView]
                             GO
                             CREATE VIEW [MasterUserView]
                             AS
                             SELECT
                                 Id AS UserId, UserName, Email, LockoutEnabled, LockoutEnd,
                                 CAST(0 AS BIGINT) AS Id -- This is a placeholder to satisfy the IEntity interface
                                 FROM AspNetUsers
                             """);
    }

    /// <summary>
    /// Restores the earlier definition, where the uncast 0 makes Id an int column.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.Sql("""
                             DROP VIEW [dbo].[MasterUserView]
                             GO
                             CREATE VIEW [MasterUserView]
                             AS
                             SELECT
                                 Id AS UserId, UserName, Email, LockoutEnabled, LockoutEnd,
                                 0 AS Id -- This is a placeholder to satisfy the IEntity interface
                                 FROM AspNetUsers
                             """);
    }
}
