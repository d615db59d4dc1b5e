using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    // No SQL Server piece gives this migration's id: it is the PostgreSQL migration's id, which
    // sorts to the same place in this chain.
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20251028115351_RemoveOldProcessTable")]
    public partial class RemoveOldProcessTable : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// EF Core creates migrations through this public parameterless constructor.
        /// </summary>
        public RemoveOldProcessTable()
        {
        }

        /// <summary>
        /// Drops the OldProcess table with all its rows.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "OldProcess");
        }

        /// <summary>
        /// Recreates the table as Initial creates it, with its key only; the dropped rows are not
        /// restored.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "OldProcess",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OldProcess", x => x.Id);
                });
        }
    }
}
