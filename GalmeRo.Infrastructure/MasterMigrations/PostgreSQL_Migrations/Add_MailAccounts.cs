/*
 * Migrates the master PostgreSQL database's mail settings from MailAccountSettings rows that each
 * held a full connection (host, port, protocol, credentials) to account rows with naming, audit,
 * access-group and authentication fields, whose per-protocol connection data lives in child
 * MailAccountSettingsProtocol rows. Up first adds and widens the account columns and creates the
 * child table and its keys. It then runs one PL/pgSQL block that reads the Setting table to pick a
 * single target account, moves connection data into child rows, reshapes credentials, deletes
 * every other account row and inserts a non-default copy of the result. The old connection columns
 * are dropped only after that block, because the block reads and writes them.
 */
using System;
using GalmeRo.Infrastructure.Attributes;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260411162331_Add_MailAccounts")]
    [MasterVersion("3.2")]
    public partial class Add_MailAccounts : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The audit columns are nullable, so existing rows get NULL for CreatedBy and
            // ModifiedBy; only CreatedOn below is NOT NULL.
            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "MailAccountSettings",
                type: "text",
                nullable: true);

            // CreatedOn is NOT NULL, so rows already in the table need a default, and they receive
            // the earliest DateTime value; the copy inserted at the end of the SQL block carries
            // this value over from the kept row.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "MailAccountSettings",
                type: "timestamp with time zone",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "MailAccountSettings",
                type: "text",
                nullable: true);

            // Nullable with no default, so existing rows get NULL, and the SQL block never sets
            // it.
            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "MailAccountSettings",
                type: "timestamp with time zone",
                nullable: true);

            // Limited to 100 characters; the SQL block sets it to 'Base' on the single account it
            // keeps, and its copy inherits that name.
            migrationBuilder.AddColumn<string>(
                name: "Name",
                table: "MailAccountSettings",
                type: "character varying(100)",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Description",
                table: "MailAccountSettings",
                type: "text",
                nullable: true);

            // Existing rows stay NULL here and the SQL block never assigns it, so the copy it
            // inserts also has NULL; the index and foreign key for this column are created further
            // down.
            migrationBuilder.AddColumn<long>(
                name: "AccessGroupId",
                table: "MailAccountSettings",
                type: "bigint",
                nullable: true);

            // When a Setting row of type 30 has the value 'true' in any letter case, the SQL
            // stores JSON text here of the form {"Settings":[{"Name":"TenantId","Value":...},
            // ...]} built from setting types 31 to 34, with missing values as empty strings;
            // otherwise it stays NULL. In that case no child rows are created, and the target's
            // Login and Password are cleared, EnableSsl is set false and Email is taken from
            // setting type 35.
            migrationBuilder.AddColumn<string>(
                name: "ExtendedSettings",
                table: "MailAccountSettings",
                type: "text",
                nullable: true);

            // The SQL block writes 1 on the kept account when the type 30 flag is on, else 0; the
            // default 0 only fills rows that exist before that update.
            migrationBuilder.AddColumn<int>(
                name: "AuthenticationType",
                table: "MailAccountSettings",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // The SQL block sets true on the one kept account, then finds that account again by
            // IsDefault = true and copies it with false.
            migrationBuilder.AddColumn<bool>(
                name: "IsDefault",
                table: "MailAccountSettings",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Changes the type from character varying(100) to text, dropping the 100-character
            // limit while keeping existing values; the child table's Password column uses the same
            // text type.
            migrationBuilder.AlterColumn<string>(
                name: "Password",
                table: "MailAccountSettings",
                type: "text",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "character varying(100)",
                oldMaxLength: 100,
                oldNullable: true);

            // Each row holds one protocol's connection data for one account. Id is an
            // identity-by-default column, so the SQL inserts below omit it. When a Setting row of
            // type 7 is exactly 'true', child rows also copy Login, Password and Email from the
            // rows named by setting types 28 and 29, and the target's own credentials are then
            // cleared. Otherwise only host, port, SSL and anonymous flags come from types 26 and
            // 27, and credentials stay on the account row.
            migrationBuilder.CreateTable(
                name: "MailAccountSettingsProtocol",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MailAccountSettingsId = table.Column<long>(type: "bigint", nullable: false),
                    Protocol = table.Column<int>(type: "integer", nullable: false),
                    Host = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Port = table.Column<int>(type: "integer", nullable: false),
                    EnableSsl = table.Column<bool>(type: "boolean", nullable: false),
                    AnonymousAuthentication = table.Column<bool>(type: "boolean", nullable: false),
                    Login = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Password = table.Column<string>(type: "text", nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // Id alone is the key, so one account may have several child rows, even with
                    // the same Protocol value.
                    table.PrimaryKey("PK_MailAccountSettingsProtocol", x => x.Id);
                    // Deleting an account deletes its child rows. The DELETE in the SQL block
                    // removes every account but the target, and because all child rows created
                    // before it point at the target, this cascade removes none of them.
                    table.ForeignKey(
                        name: "MailAccountSettingProtocol",
                        column: x => x.MailAccountSettingsId,
                        principalTable: "MailAccountSettings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Index supporting lookups and the foreign key check on the new AccessGroupId column.
            migrationBuilder.CreateIndex(
                name: "IX_MailAccountSettings_AccessGroupId",
                table: "MailAccountSettings",
                column: "AccessGroupId");

            // Index on the child's parent key, used when reading an account's protocols and when
            // cascading deletes from MailAccountSettings.
            migrationBuilder.CreateIndex(
                name: "IX_MailAccountSettingsProtocol_MailAccountSettingsId",
                table: "MailAccountSettingsProtocol",
                column: "MailAccountSettingsId");

            // No onDelete action is passed here, unlike the cascade on the child table, so
            // AccessGroup deletes are not propagated to accounts.
            migrationBuilder.AddForeignKey(
                name: "FK_MailAccountSettings_AccessGroup_AccessGroupId",
                table: "MailAccountSettings",
                column: "AccessGroupId",
                principalTable: "AccessGroup",
                principalColumn: "Id");

            // Does nothing when MailAccountSettings is empty. Values of setting types 26 to 29 are
            // cast only when made of digits, and SELECT INTO leaves a variable NULL when no row
            // matches. The target is the first non-NULL of those four ids, else the lowest Id.
            // Example: 26='5', 27='7', others unset: account 5 gets a Protocol 1 child from row 5
            // and a Protocol 2 child from row 7, with rows whose Port is NULL skipped. Non-NULL
            // Login, Password, Email and SSL are taken from row 5 if it has a non-empty Login or
            // Email, else from row 7. Row 7 is then deleted, and a non-default copy of 5 with both
            // children is inserted.
            migrationBuilder.Sql(@"DO $$
DECLARE
    v_use_office365 BOOLEAN := false;
    v_base_smtp_id BIGINT;
    v_base_imap_id BIGINT;
    v_diff_smtp_id BIGINT;
    v_diff_imap_id BIGINT;
    v_target_mail_account_id BIGINT;
    v_old_mail_account_settings_id BIGINT;
    v_new_mail_account_settings_id BIGINT;
    v_use_different BOOLEAN := false;
    v_ext_settings TEXT := NULL;
    v_tenant_id TEXT;
    v_client_id TEXT;
    v_client_secret TEXT;
    v_user_object_id TEXT;
    v_o365_email TEXT;
BEGIN
    IF EXISTS (SELECT 1 FROM ""MailAccountSettings"") THEN
        -- Определяем использование Office365
        IF EXISTS (SELECT 1 FROM ""Setting"" WHERE ""SettingType"" = 30 AND LOWER(""Value"") = 'true') THEN
            v_use_office365 := true;
        END IF;

        -- Читаем ссылки на MailAccountSettings из Setting 26-29
        SELECT ""Value""::BIGINT INTO v_base_smtp_id FROM ""Setting""
        WHERE ""SettingType"" = 26 AND ""Value"" IS NOT NULL AND trim(""Value"") != '' AND ""Value"" ~ '^\d+$';

        SELECT ""Value""::BIGINT INTO v_base_imap_id FROM ""Setting""
        WHERE ""SettingType"" = 27 AND ""Value"" IS NOT NULL AND trim(""Value"") != '' AND ""Value"" ~ '^\d+$';

        SELECT ""Value""::BIGINT INTO v_diff_smtp_id FROM ""Setting""
        WHERE ""SettingType"" = 28 AND ""Value"" IS NOT NULL AND trim(""Value"") != '' AND ""Value"" ~ '^\d+$';

        SELECT ""Value""::BIGINT INTO v_diff_imap_id FROM ""Setting""
        WHERE ""SettingType"" = 29 AND ""Value"" IS NOT NULL AND trim(""Value"") != '' AND ""Value"" ~ '^\d+$';

        IF EXISTS (SELECT 1 FROM ""Setting"" WHERE ""SettingType"" = 7 AND ""Value"" IS NOT NULL AND ""Value"" = 'true') THEN
            v_use_different := true;
        END IF;

        v_target_mail_account_id := COALESCE(v_base_smtp_id, v_base_imap_id, v_diff_smtp_id, v_diff_imap_id);
        IF v_target_mail_account_id IS NULL THEN
            SELECT ""Id"" INTO v_target_mail_account_id
            FROM ""MailAccountSettings""
            ORDER BY ""Id""
            LIMIT 1;
        END IF;

        -- ExtendedSettings из Setting для Office365
        IF v_use_office365 THEN
            SELECT ""Value"" INTO v_tenant_id FROM ""Setting"" WHERE ""SettingType"" = 31;
            SELECT ""Value"" INTO v_client_id FROM ""Setting"" WHERE ""SettingType"" = 32;
            SELECT ""Value"" INTO v_client_secret FROM ""Setting"" WHERE ""SettingType"" = 33;
            SELECT ""Value"" INTO v_user_object_id FROM ""Setting"" WHERE ""SettingType"" = 34;
            SELECT ""Value"" INTO v_o365_email FROM ""Setting"" WHERE ""SettingType"" = 35;

            v_ext_settings := json_build_object(
                'Settings', json_build_array(
                    json_build_object('Name', 'TenantId', 'Value', COALESCE(v_tenant_id, '')),
                    json_build_object('Name', 'ClientId', 'Value', COALESCE(v_client_id, '')),
                    json_build_object('Name', 'ClientSecret', 'Value', COALESCE(v_client_secret, '')),
                    json_build_object('Name', 'UserObjectId', 'Value', COALESCE(v_user_object_id, ''))
                )
            )::TEXT;
        END IF;

        IF v_target_mail_account_id IS NOT NULL THEN
            IF NOT v_use_office365 THEN
                IF v_use_different THEN
                    IF v_diff_smtp_id IS NOT NULL THEN
                        INSERT INTO ""MailAccountSettingsProtocol""
                            (""MailAccountSettingsId"", ""Protocol"", ""Host"", ""Port"",
                             ""EnableSsl"", ""AnonymousAuthentication"", ""Login"", ""Password"", ""Email"")
                        SELECT v_target_mail_account_id, 1, ""Host"", ""Port"",
                               ""EnableSsl"", ""AnonymousAuthentication"", ""Login"", ""Password"", ""Email""
                        FROM ""MailAccountSettings"" WHERE ""Id"" = v_diff_smtp_id AND ""Port"" IS NOT NULL;
                    END IF;

                    IF v_diff_imap_id IS NOT NULL THEN
                        INSERT INTO ""MailAccountSettingsProtocol""
                            (""MailAccountSettingsId"", ""Protocol"", ""Host"", ""Port"",
                             ""EnableSsl"", ""AnonymousAuthentication"", ""Login"", ""Password"", ""Email"")
                        SELECT v_target_mail_account_id, 2, ""Host"", ""Port"",
                               ""EnableSsl"", ""AnonymousAuthentication"", ""Login"", ""Password"", ""Email""
                        FROM ""MailAccountSettings"" WHERE ""Id"" = v_diff_imap_id AND ""Port"" IS NOT NULL;
                    END IF;
                ELSE
                    IF v_base_smtp_id IS NOT NULL THEN
                        INSERT INTO ""MailAccountSettingsProtocol""
                            (""MailAccountSettingsId"", ""Protocol"", ""Host"", ""Port"",
                             ""EnableSsl"", ""AnonymousAuthentication"")
                        SELECT v_target_mail_account_id, 1, ""Host"", ""Port"",
                               ""EnableSsl"", ""AnonymousAuthentication""
                        FROM ""MailAccountSettings"" WHERE ""Id"" = v_base_smtp_id AND ""Port"" IS NOT NULL;
                    END IF;

                    IF v_base_imap_id IS NOT NULL THEN
                        INSERT INTO ""MailAccountSettingsProtocol""
                            (""MailAccountSettingsId"", ""Protocol"", ""Host"", ""Port"",
                             ""EnableSsl"", ""AnonymousAuthentication"")
                        SELECT v_target_mail_account_id, 2, ""Host"", ""Port"",
                               ""EnableSsl"", ""AnonymousAuthentication""
                        FROM ""MailAccountSettings"" WHERE ""Id"" = v_base_imap_id AND ""Port"" IS NOT NULL;
                    END IF;

                    UPDATE ""MailAccountSettings"" target SET
                        ""Login"" = COALESCE(src.""Login"", target.""Login""),
                        ""Password"" = COALESCE(src.""Password"", target.""Password""),
                        ""Email"" = COALESCE(src.""Email"", target.""Email""),
                        ""EnableSsl"" = COALESCE(src.""EnableSsl"", target.""EnableSsl"")
                    FROM LATERAL (
                        SELECT ""Login"", ""Password"", ""Email"", ""EnableSsl""
                        FROM ""MailAccountSettings""
                        WHERE ""Id"" IN (v_base_smtp_id, v_base_imap_id, v_target_mail_account_id)
                          AND (
                              (""Login"" IS NOT NULL AND ""Login"" != '')
                              OR (""Email"" IS NOT NULL AND ""Email"" != '')
                          )
                        ORDER BY CASE ""Id""
                            WHEN v_base_smtp_id THEN 0
                            WHEN v_base_imap_id THEN 1
                            ELSE 2
                        END
                        LIMIT 1
                    ) src
                    WHERE target.""Id"" = v_target_mail_account_id;
                END IF;
            END IF;

            UPDATE ""MailAccountSettings"" SET
                ""Name"" = 'Base',
                ""AuthenticationType"" = CASE WHEN v_use_office365 THEN 1 ELSE 0 END,
                ""IsDefault"" = true,
                ""ExtendedSettings"" = v_ext_settings
            WHERE ""Id"" = v_target_mail_account_id;

            IF v_use_office365 THEN
                UPDATE ""MailAccountSettings"" SET
                    ""Login"" = NULL, ""Email"" = v_o365_email, ""Password"" = NULL, ""EnableSsl"" = false
                WHERE ""Id"" = v_target_mail_account_id;
            ELSIF v_use_different THEN
                UPDATE ""MailAccountSettings"" SET
                    ""Login"" = NULL, ""Email"" = NULL, ""Password"" = NULL, ""EnableSsl"" = false
                WHERE ""Id"" = v_target_mail_account_id;
            END IF;

            DELETE FROM ""MailAccountSettings""
            WHERE ""Id"" <> v_target_mail_account_id;

            SELECT ""Id""::BIGINT INTO v_old_mail_account_settings_id
            FROM ""MailAccountSettings""
            WHERE ""IsDefault"" = true;

            INSERT INTO ""MailAccountSettings""
                (""Login"", ""Password"", ""Email"", ""EnableSsl"", ""CreatedBy"", ""CreatedOn"", ""ModifiedBy"", ""ModifiedOn"", ""Name"", ""Description"", ""AccessGroupId"", ""ExtendedSettings"", ""AuthenticationType"", ""IsDefault"", ""Protocol"", ""AnonymousAuthentication"")
            SELECT ""Login"", ""Password"", ""Email"", ""EnableSsl"", ""CreatedBy"", ""CreatedOn"", ""ModifiedBy"", ""ModifiedOn"", ""Name"", ""Description"", ""AccessGroupId"", ""ExtendedSettings"", ""AuthenticationType"", false, 0, false
            FROM ""MailAccountSettings""
            WHERE ""Id"" = v_old_mail_account_settings_id
            RETURNING ""Id"" INTO v_new_mail_account_settings_id;

            INSERT INTO ""MailAccountSettingsProtocol""
                (""MailAccountSettingsId"", ""Protocol"", ""Host"", ""Port"", ""EnableSsl"", ""AnonymousAuthentication"", ""Login"", ""Password"", ""Email"")
            SELECT v_new_mail_account_settings_id, ""Protocol"", ""Host"", ""Port"", ""EnableSsl"", ""AnonymousAuthentication"", ""Login"", ""Password"", ""Email""
            FROM ""MailAccountSettingsProtocol""
            WHERE ""MailAccountSettingsId"" = v_old_mail_account_settings_id;
        END IF;
    END IF;
END $$;");

            // Host now lives only in MailAccountSettingsProtocol; this drop must stay after the
            // SQL block, which copies it from the rows named by the settings.
            migrationBuilder.DropColumn(
                name: "Host",
                table: "MailAccountSettings");

            // The SQL block copies Port only from source rows where it is not NULL, since the
            // child table's Port column is NOT NULL.
            migrationBuilder.DropColumn(
                name: "Port",
                table: "MailAccountSettings");

            // The copy inserted by the SQL block writes 0 here just before the column goes away;
            // the child rows carry protocol values 1 and 2 instead.
            migrationBuilder.DropColumn(
                name: "Protocol",
                table: "MailAccountSettings");

            // This flag was copied into the child rows by the SQL block, and the inserted copy
            // gets false here before the column is dropped.
            migrationBuilder.DropColumn(
                name: "AnonymousAuthentication",
                table: "MailAccountSettings");
        }
    }
}
