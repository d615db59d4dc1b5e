using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations;

[GalmeRo.Infrastructure.Attributes.MasterVersion("3.2")]
[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(GalmeRo.Infrastructure.Data.MasterDbContextMsSql))]
[Microsoft.EntityFrameworkCore.Migrations.Migration("20260403063046_EventSubscriptions")]
/// <inheritdoc />
public partial class EventSubscriptions : Migration
{
    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rolling back deletes these tables with every stored row, so handler run records, raised
        // events, subscriptions and custom event types are lost and cannot be recovered by
        // reapplying the migration.
        migrationBuilder.DropTable(
            name: "EventHandlerLog");

        migrationBuilder.DropTable(
            name: "EventLog");

        migrationBuilder.DropTable(
            name: "EventSubscription");

        // CustomEventType is dropped last, after the tables that may still refer to it.
        migrationBuilder.DropTable(
            name: "CustomEventType");
    }
}
