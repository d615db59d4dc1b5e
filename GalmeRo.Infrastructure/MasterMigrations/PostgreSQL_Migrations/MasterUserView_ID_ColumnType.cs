/*
 * Recreates the PostgreSQL MasterUserView so its constant Id column is typed as bigint, and
 * restores an integer constant on rollback. Both directions run drop-then-create SQL through
 * MigrationBuilder.Sql inside the migration's transaction, differing only in that column's type.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [MasterVersion("3.2")]
    [Migration("20251205123234_MasterUserView_ID_ColumnType")]
    public partial class MasterUserView_ID_ColumnType : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The view is dropped first because PostgreSQL's CREATE OR REPLACE VIEW cannot change
            // an existing column's type. Every row gets Id 0, while the user's key is exposed as
            // UserId.
            migrationBuilder.Sql("DROP VIEW IF EXISTS \"MasterUserView\";\r\nCREATE OR REPLACE VIEW \"MasterUserView\"\r\nAS\r\nSELECT u.\"Id\" as \"UserId\",\r\n    u.\"UserName\" as \"UserName\",\r\n    u.\"Email\" as \"Email\",\r\n    u.\"LockoutEnabled\" as \"LockoutEnabled\",\r\n    u.\"LockoutEnd\" as \"LockoutEnd\",\r\n    0::BIGINT as \"Id\" -- This is a placeholder to satisfy the IEntity interface\r\nFROM \"AspNetUsers\" u;", suppressTransaction: false);
        }
            
        /// <summary>
        /// Rolls back by rebuilding the view with an untyped 0, which PostgreSQL types as integer.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping is needed here too, since going from bigint back to integer is also a type
            // change that CREATE OR REPLACE rejects.
            migrationBuilder.Sql("DROP VIEW IF EXISTS \"MasterUserView\";\r\nCREATE OR REPLACE VIEW \"MasterUserView\"\r\nAS\r\nSELECT u.\"Id\" as \"UserId\",\r\n    u.\"UserName\" as \"UserName\",\r\n    u.\"Email\" as \"Email\",\r\n    u.\"LockoutEnabled\" as \"LockoutEnabled\",\r\n    u.\"LockoutEnd\" as \"LockoutEnd\",\r\n    0 as \"Id\" -- This is a placeholder to satisfy the IEntity interface\r\nFROM \"AspNetUsers\" u;", suppressTransaction: false);
        }
    }
}
