using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    public partial class EventSubscriptions : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reversing this order risks failure, since PostgreSQL refuses to drop a table that
            // another table's foreign key still references; rolling back also deletes stored rows.
            migrationBuilder.DropTable(
                name: "EventHandlerLog");

            migrationBuilder.DropTable(
                name: "EventLog");

            migrationBuilder.DropTable(
                name: "EventSubscription");

            migrationBuilder.DropTable(
                name: "CustomEventType");
        }
    }
}
