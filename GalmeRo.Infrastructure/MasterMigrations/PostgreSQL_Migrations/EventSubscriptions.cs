/*
 * Adds the PostgreSQL schema for custom event types, a log of raised events, subscriptions to
 * those events and a per-subscription handler log. Up creates the tables in dependency order so
 * each foreign key points at a table that already exists: CustomEventType first, then EventLog and
 * EventSubscription, which reference it, then EventHandlerLog, which references both. A non-unique
 * index is then added on every foreign key column. Down drops the same four tables in reverse
 * dependency order. The AccessGroup table must already exist before Up runs, because two of the
 * new tables reference it.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    public partial class EventSubscriptions : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id uses identity-by-default, so PostgreSQL generates the key unless an insert
            // supplies one explicitly. AccessGroupId is nullable, so an event type can exist
            // without any access group. Category is a required integer.
            migrationBuilder.CreateTable(
                name: "CustomEventType",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    DisplayName = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    Category = table.Column<int>(type: "integer", nullable: false),
                    DataSchema = table.Column<string>(type: "text", nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    AccessGroupId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedOn = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    ModifiedOn = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    ModifiedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomEventType", x => x.Id);
                    // No onDelete is given, so the constraint uses NO ACTION. Deleting an
                    // AccessGroup that an event type still references fails in the database
                    // instead of clearing or removing the event type.
                    table.ForeignKey(
                        name: "FK_CustomEventType_AccessGroup_AccessGroupId",
                        column: x => x.AccessGroupId,
                        principalTable: "AccessGroup",
                        principalColumn: "Id");
                });

            // CustomEventTypeId and InternalEventMessageName are both nullable. The schema
            // therefore accepts a row carrying either, both or neither of them, and any rule about
            // which one must be set has to be enforced outside the database.
            migrationBuilder.CreateTable(
                name: "EventLog",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CustomEventTypeId = table.Column<long>(type: "bigint", nullable: true),
                    InternalEventMessageName = table.Column<string>(type: "text", nullable: true),
                    EventData = table.Column<string>(type: "text", nullable: true),
                    Metadata = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedOn = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    ProcessedDate = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    Error = table.Column<string>(type: "text", nullable: true),
                    RelatedEntityId = table.Column<long>(type: "bigint", nullable: true),
                    RelatedEntityType = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventLog", x => x.Id);
                    // This is NO ACTION like the other foreign keys without onDelete. A
                    // CustomEventType cannot be deleted while EventLog rows still reference it.
                    table.ForeignKey(
                        name: "FK_EventLog_CustomEventType_CustomEventTypeId",
                        column: x => x.CustomEventTypeId,
                        principalTable: "CustomEventType",
                        principalColumn: "Id");
                });

            // This table has the same nullable CustomEventTypeId and InternalEventMessageName pair
            // as EventLog, and the same AccessGroupId scoping as CustomEventType. HandlerType,
            // Priority and IsActive are required. ObservableEntityStatus is the only nullable
            // integer.
            migrationBuilder.CreateTable(
                name: "EventSubscription",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    CustomEventTypeId = table.Column<long>(type: "bigint", nullable: true),
                    InternalEventMessageName = table.Column<string>(type: "text", nullable: true),
                    EventFilter = table.Column<string>(type: "text", nullable: true),
                    HandlerType = table.Column<int>(type: "integer", nullable: false),
                    HandlerConfiguration = table.Column<string>(type: "text", nullable: true),
                    ObservableEntityId = table.Column<string>(type: "text", nullable: true),
                    ObservableEntityStatus = table.Column<int>(type: "integer", nullable: true),
                    ActionEntityId = table.Column<string>(type: "text", nullable: true),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    AccessGroupId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedOn = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CreatedBy = table.Column<string>(type: "text", nullable: true),
                    ModifiedOn = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    ModifiedBy = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventSubscription", x => x.Id);
                    // This uses NO ACTION, so an AccessGroup still referenced by a subscription
                    // cannot be deleted.
                    table.ForeignKey(
                        name: "FK_EventSubscription_AccessGroup_AccessGroupId",
                        column: x => x.AccessGroupId,
                        principalTable: "AccessGroup",
                        principalColumn: "Id");
                    // This uses NO ACTION, so a CustomEventType cannot be deleted while
                    // subscriptions still reference it.
                    table.ForeignKey(
                        name: "FK_EventSubscription_CustomEventType_CustomEventTypeId",
                        column: x => x.CustomEventTypeId,
                        principalTable: "CustomEventType",
                        principalColumn: "Id");
                });

            // Both foreign keys here are required, so every row ties exactly one EventLog entry to
            // exactly one EventSubscription. RetryCount is required. ExecutionTime maps a .NET
            // TimeSpan to a PostgreSQL interval and can stay null.
            migrationBuilder.CreateTable(
                name: "EventHandlerLog",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EventLogId = table.Column<long>(type: "bigint", nullable: false),
                    EventSubscriptionId = table.Column<long>(type: "bigint", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    RetryCount = table.Column<int>(type: "integer", nullable: false),
                    StartedDate = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    CompletedDate = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    Result = table.Column<string>(type: "text", nullable: true),
                    Error = table.Column<string>(type: "text", nullable: true),
                    ExecutionTime = table.Column<TimeSpan>(type: "interval", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventHandlerLog", x => x.Id);
                    // This is a cascade delete: removing an EventLog row also removes all of its
                    // handler rows. The delete never stops on the required foreign key.
                    table.ForeignKey(
                        name: "FK_EventHandlerLog_EventLog_EventLogId",
                        column: x => x.EventLogId,
                        principalTable: "EventLog",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This is also a cascade delete, so removing a subscription removes its
                    // handler rows. A handler row goes away when either of its parents is deleted.
                    table.ForeignKey(
                        name: "FK_EventHandlerLog_EventSubscription_EventSubscriptionId",
                        column: x => x.EventSubscriptionId,
                        principalTable: "EventSubscription",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not index foreign key columns on its own. Each of these indexes
            // supports lookups by the referenced key and the reference check made when a parent
            // row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_CustomEventType_AccessGroupId",
                table: "CustomEventType",
                column: "AccessGroupId");

            // This index lets the cascade from EventLog find the handler rows it must remove
            // without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_EventHandlerLog_EventLogId",
                table: "EventHandlerLog",
                column: "EventLogId");

            // This index does the same job for the cascade from EventSubscription.
            migrationBuilder.CreateIndex(
                name: "IX_EventHandlerLog_EventSubscriptionId",
                table: "EventHandlerLog",
                column: "EventSubscriptionId");

            // This index speeds up the NO ACTION check when a CustomEventType is deleted, and also
            // lookups of logged events by type.
            migrationBuilder.CreateIndex(
                name: "IX_EventLog_CustomEventTypeId",
                table: "EventLog",
                column: "CustomEventTypeId");

            // This index serves the NO ACTION check when an AccessGroup is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_EventSubscription_AccessGroupId",
                table: "EventSubscription",
                column: "AccessGroupId");

            // This index serves lookups of subscriptions by event type, and the NO ACTION check
            // when a CustomEventType is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_EventSubscription_CustomEventTypeId",
                table: "EventSubscription",
                column: "CustomEventTypeId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // EventHandlerLog goes first because its foreign keys reference EventLog and
            // EventSubscription. Dropping either of those first would fail. The indexes and
            // constraints of each table are removed together with it.
            migrationBuilder.DropTable(
                name: "EventHandlerLog");

            migrationBuilder.DropTable(
                name: "EventLog");

            // EventSubscription and EventLog only depend on CustomEventType and AccessGroup, so
            // they can be dropped in either order once the handler log is gone.
            migrationBuilder.DropTable(
                name: "EventSubscription");

            // CustomEventType goes last because both earlier tables referenced it. AccessGroup is
            // left in place because this migration did not create it.
            migrationBuilder.DropTable(
                name: "CustomEventType");
        }
    }
}
