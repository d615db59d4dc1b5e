/*
 * Builds the SQL Server schema for custom event types, subscriptions to events, a log of raised
 * events and a log of each handler run on a logged event. Up creates the tables in reference order
 * and then adds an index on every foreign key column, while Down drops the tables in the reverse
 * order. The AccessGroup table must already exist, since two of the new tables point at it.
 */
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
    /// <summary>
    /// Creates the custom event types, the subscriptions to events, the log of raised events and
    /// the log of handler runs, each after the tables it references.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Identity "1, 1" means seed 1 and step 1, so the first row gets Id 1 and the next gets Id
        // 2. Every string column is nvarchar(max), which SQL Server won't accept as an index key,
        // so a column such as Name can't be indexed without a type change.
        migrationBuilder.CreateTable(
            name: "CustomEventType",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                DisplayName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                Category = table.Column<int>(type: "int", nullable: false),
                DataSchema = table.Column<string>(type: "nvarchar(max)", nullable: true),
                IsActive = table.Column<bool>(type: "bit", nullable: false),
                AccessGroupId = table.Column<long>(type: "bigint", nullable: true),
                CreatedOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ModifiedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
            },
            constraints: table =>
            {
                // The key is the identity column, so rows with the same Name are not rejected
                // here.
                table.PrimaryKey("PK_CustomEventType", x => x.Id);
                // No onDelete is given, so the migration default of NoAction applies, and deleting
                // an AccessGroup row fails while a type still refers to it. The nullable column
                // lets a type have no access group.
                table.ForeignKey(
                    name: "FK_CustomEventType_AccessGroup_AccessGroupId",
                    column: x => x.AccessGroupId,
                    principalTable: "AccessGroup",
                    principalColumn: "Id");
            });

        // This table must come after CustomEventType because a foreign key points at it.
        migrationBuilder.CreateTable(
            name: "EventSubscription",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                CustomEventTypeId = table.Column<long>(type: "bigint", nullable: true),
                InternalEventMessageName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                EventFilter = table.Column<string>(type: "nvarchar(max)", nullable: true),
                HandlerType = table.Column<int>(type: "int", nullable: false),
                HandlerConfiguration = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ObservableEntityId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ObservableEntityStatus = table.Column<int>(type: "int", nullable: true),
                ActionEntityId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                Priority = table.Column<int>(type: "int", nullable: false),
                IsActive = table.Column<bool>(type: "bit", nullable: false),
                AccessGroupId = table.Column<long>(type: "bigint", nullable: true),
                CreatedOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ModifiedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: true)
            },
            constraints: table =>
            {
                // Priority and IsActive are non-null ints and bits with no default, so every
                // insert must supply them.
                table.PrimaryKey("PK_EventSubscription", x => x.Id);
                // As on CustomEventType, this key is optional and has no cascade, so a referenced
                // access group can't be deleted.
                table.ForeignKey(
                    name: "FK_EventSubscription_AccessGroup_AccessGroupId",
                    column: x => x.AccessGroupId,
                    principalTable: "AccessGroup",
                    principalColumn: "Id");
                // CustomEventTypeId and InternalEventMessageName are both nullable, so the schema
                // itself doesn't require either to be set. Deleting a custom event type fails
                // while a subscription still refers to it.
                table.ForeignKey(
                    name: "FK_EventSubscription_CustomEventType_CustomEventTypeId",
                    column: x => x.CustomEventTypeId,
                    principalTable: "CustomEventType",
                    principalColumn: "Id");
            });

        // RelatedEntityId and RelatedEntityType have no foreign key, so the database doesn't check
        // that the entity they name exists.
        migrationBuilder.CreateTable(
            name: "EventLog",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                CustomEventTypeId = table.Column<long>(type: "bigint", nullable: true),
                InternalEventMessageName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                EventData = table.Column<string>(type: "nvarchar(max)", nullable: true),
                Metadata = table.Column<string>(type: "nvarchar(max)", nullable: true),
                Status = table.Column<int>(type: "int", nullable: false),
                CreatedOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                ProcessedDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                Error = table.Column<string>(type: "nvarchar(max)", nullable: true),
                RelatedEntityId = table.Column<long>(type: "bigint", nullable: true),
                RelatedEntityType = table.Column<string>(type: "nvarchar(max)", nullable: true)
            },
            constraints: table =>
            {
                // Each raised event gets its own row, keyed only by identity, so the same event
                // data can be logged twice.
                table.PrimaryKey("PK_EventLog", x => x.Id);
                // Like the subscription link, this key has no cascade, so a custom event type that
                // has logged events can't be deleted.
                table.ForeignKey(
                    name: "FK_EventLog_CustomEventType_CustomEventTypeId",
                    column: x => x.CustomEventTypeId,
                    principalTable: "CustomEventType",
                    principalColumn: "Id");
            });

        // Created last among the tables because it references both EventLog and EventSubscription.
        // ExecutionTime uses SQL Server time, which holds at most 23:59:59.9999999, so a TimeSpan
        // of a day or more won't fit.
        migrationBuilder.CreateTable(
            name: "EventHandlerLog",
            columns: table => new
            {
                Id = table.Column<long>(type: "bigint", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                EventLogId = table.Column<long>(type: "bigint", nullable: false),
                EventSubscriptionId = table.Column<long>(type: "bigint", nullable: false),
                Status = table.Column<int>(type: "int", nullable: false),
                RetryCount = table.Column<int>(type: "int", nullable: false),
                StartedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                CompletedDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                Result = table.Column<string>(type: "nvarchar(max)", nullable: true),
                Error = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ExecutionTime = table.Column<TimeSpan>(type: "time", nullable: true)
            },
            constraints: table =>
            {
                // The identity key means one event and one subscription can have several rows, for
                // example one per retry.
                table.PrimaryKey("PK_EventHandlerLog", x => x.Id);
                // Both keys here are required and cascade, so deleting a logged event also removes
                // the handler runs recorded for it.
                table.ForeignKey(
                    name: "FK_EventHandlerLog_EventLog_EventLogId",
                    column: x => x.EventLogId,
                    principalTable: "EventLog",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
                // Deleting a subscription likewise removes its handler runs.
                table.ForeignKey(
                    name: "FK_EventHandlerLog_EventSubscription_EventSubscriptionId",
                    column: x => x.EventSubscriptionId,
                    principalTable: "EventSubscription",
                    principalColumn: "Id",
                    onDelete: ReferentialAction.Cascade);
            });

        // SQL Server doesn't index foreign key columns by itself, so each index below serves joins
        // on that key and the lookup made when a referenced row is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_CustomEventType_AccessGroupId",
            table: "CustomEventType",
            column: "AccessGroupId");

        // Serves finding all handler runs of one logged event and the cascade delete from
        // EventLog.
        migrationBuilder.CreateIndex(
            name: "IX_EventHandlerLog_EventLogId",
            table: "EventHandlerLog",
            column: "EventLogId");

        // Serves finding the runs of one subscription and the cascade delete from
        // EventSubscription.
        migrationBuilder.CreateIndex(
            name: "IX_EventHandlerLog_EventSubscriptionId",
            table: "EventHandlerLog",
            column: "EventSubscriptionId");

        // Serves reading logged events by type and the reference check when a type is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_EventLog_CustomEventTypeId",
            table: "EventLog",
            column: "CustomEventTypeId");

        // Serves filtering subscriptions by access group.
        migrationBuilder.CreateIndex(
            name: "IX_EventSubscription_AccessGroupId",
            table: "EventSubscription",
            column: "AccessGroupId");

        // Serves finding the subscriptions for a custom event type.
        migrationBuilder.CreateIndex(
            name: "IX_EventSubscription_CustomEventTypeId",
            table: "EventSubscription",
            column: "CustomEventTypeId");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropped first because its foreign keys point at EventLog and EventSubscription, which
        // can't be dropped while they are still referenced.
        migrationBuilder.DropTable(
            name: "EventHandlerLog");

        // EventLog can go once the handler runs are gone, because nothing else references it.
        migrationBuilder.DropTable(
            name: "EventLog");

        // Dropped before CustomEventType, which it references.
        migrationBuilder.DropTable(
            name: "EventSubscription");

        // Dropped last, after every table that points at it; dropping a table also removes its
        // indexes and foreign keys, so Down never drops the indexes on their own.
        migrationBuilder.DropTable(
            name: "CustomEventType");
    }
}
