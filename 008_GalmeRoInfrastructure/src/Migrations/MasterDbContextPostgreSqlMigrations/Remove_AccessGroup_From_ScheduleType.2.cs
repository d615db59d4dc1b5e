using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations;

using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;using System;

[MasterVersion("3.2")]
[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20251006151206_Remove_AccessGroup_From_ScheduleType")]
public partial class Remove_AccessGroup_From_ScheduleType : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Copies each scheduler's access group from its schedule definition, overwriting the
        // scheduler's value even when the definition's is null. Schedulers with no matching
        // definition are left unchanged. This must run before the column is dropped.
        migrationBuilder.Sql(
            """
            UPDATE "Scheduler"
            SET "AccessGroupId" = "ScheduleDefinition"."AccessGroupId"
            FROM "Scheduler" AS "S"
            INNER JOIN "ScheduleDefinition" ON "S"."ScheduleDefinitionId" = "ScheduleDefinition"."Id"
            WHERE "Scheduler"."Id" = "S"."Id"
            """);
            
        // The foreign key and index go before the column they depend on.
        migrationBuilder.DropForeignKey(
            name: "FK_ScheduleDefinition_AccessGroup_AccessGroupId",
            table: "ScheduleDefinition");

        migrationBuilder.DropIndex(
            name: "IX_ScheduleDefinition_AccessGroupId",
            table: "ScheduleDefinition");

        migrationBuilder.DropColumn(
            name: "AccessGroupId",
            table: "ScheduleDefinition");
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Nullable so that existing rows can take the column before values are copied back.
        migrationBuilder.AddColumn<long>(
            name: "AccessGroupId",
            table: "ScheduleDefinition",
            type: "bigint",
            nullable: true);

        migrationBuilder.CreateIndex(
            name: "IX_ScheduleDefinition_AccessGroupId",
            table: "ScheduleDefinition",
            column: "AccessGroupId");

        migrationBuilder.AddForeignKey(
            name: "FK_ScheduleDefinition_AccessGroup_AccessGroupId",
            table: "ScheduleDefinition",
            column: "AccessGroupId",
            principalTable: "AccessGroup",
            principalColumn: "Id",
            onDelete: ReferentialAction.NoAction);

        // Where several schedulers share one definition, PostgreSQL writes one of their values,
        // with no defined choice. Definitions without schedulers stay null.
        migrationBuilder.Sql(
            """
            UPDATE "ScheduleDefinition"
            SET "AccessGroupId" = "Scheduler"."AccessGroupId"
            FROM "ScheduleDefinition" AS "SD"
            INNER JOIN "Scheduler" ON "SD"."Id" = "Scheduler"."ScheduleDefinitionId"
            WHERE "ScheduleDefinition"."Id" = "SD"."Id"
            """);
    }
}
