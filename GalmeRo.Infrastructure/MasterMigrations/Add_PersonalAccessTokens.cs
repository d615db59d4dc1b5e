using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260330133200_Add_PersonalAccessTokens")]
    public partial class Add_PersonalAccessTokens : Migration
    {
        /// <summary>
        /// Creates the table of personal access tokens, which keeps only each token's hash.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // TokenHash is nullable and has no index, so a lookup by hash scans the whole table.
            migrationBuilder.CreateTable(
                name: "PersonalAccessToken",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    TokenHash = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PersonalAccessToken", x => x.Id);
                });
        }

        /// <summary>
        /// Dropping the table revokes every token.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also drops its identity counter, so after a new Up, Ids start
            // again at 1.
            migrationBuilder.DropTable(
                name: "PersonalAccessToken");
        }
    }
}
