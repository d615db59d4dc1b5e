/*
 * Reverts the mail-account migration on PostgreSQL by turning the multi-account mail tables back
 * into the older layout, where the Setting table points at mail rows. It first restores the old
 * per-row protocol columns. A single SQL block then copies one source account into four new rows
 * and repoints Setting types 26 to 29 at them. That block also moves any Office365 data back into
 * Setting 30 to 35 and deletes every other account row. Only then are the protocol table and the
 * newer columns dropped, because the SQL reads them.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    public partial class Add_MailAccounts : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key has to go before AccessGroupId and its index are dropped further
            // down.
            migrationBuilder.DropForeignKey(
                name: "FK_MailAccountSettings_AccessGroup_AccessGroupId",
                table: "MailAccountSettings");

            // Non-null with default 0, so existing rows get 0 here; the SQL block writes 1 or 2
            // into each row it inserts.
            migrationBuilder.AddColumn<int>(
                name: "Protocol",
                table: "MailAccountSettings",
                type: "integer",
                nullable: false,
                defaultValue: 0);

            // Non-null with default false; the SQL also falls back to false through COALESCE when
            // no protocol row matches.
            migrationBuilder.AddColumn<bool>(
                name: "AnonymousAuthentication",
                table: "MailAccountSettings",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Nullable because a row inserted by the SQL block gets a null Host when no protocol
            // row of its protocol exists for the source account.
            migrationBuilder.AddColumn<string>(
                name: "Host",
                table: "MailAccountSettings",
                type: "character varying(50)",
                maxLength: 50,
                nullable: true);

            // Nullable for the same reason as Host: a missing protocol row leaves Port null.
            migrationBuilder.AddColumn<int>(
                name: "Port",
                table: "MailAccountSettings",
                type: "integer",
                nullable: true);

            // Runs only when MailAccountSettings has rows; on an empty table Setting is left as it
            // was. The source is the default account with the lowest Id, or else the lowest Id
            // overall. For example, with default account 7, four copies get new Ids (say 12 to 15)
            // and Setting 26 to 29 become '12' to '15'. The base rows keep the account's own
            // login, password and email. The different rows take those fields from the protocol
            // row, so they are null when none exists. Each Setting is updated, or inserted when no
            // row matched. Office365 values come from the first ExtendedSettings of an
            // AuthenticationType 1 row. Settings[0..3].Value map to types 31 to 34, and 30 is set
            // to 'true'. The final DELETE keeps only the four new Ids.
            migrationBuilder.Sql("""
DO $$
DECLARE
    v_source_mail_account_id BIGINT;
    v_ext TEXT;
    v_setting_type INTEGER;
    v_val TEXT;
    v_i INTEGER;
    v_base_smtp_id BIGINT;
    v_base_imap_id BIGINT;
    v_diff_smtp_id BIGINT;
    v_diff_imap_id BIGINT;
BEGIN
    IF EXISTS (SELECT 1 FROM "MailAccountSettings") THEN
        -- Берем дефолтный аккаунт, если его нет - первый по Id
        SELECT "Id" INTO v_source_mail_account_id
        FROM "MailAccountSettings"
        WHERE "IsDefault" = true
        ORDER BY "Id"
        LIMIT 1;

        IF v_source_mail_account_id IS NULL THEN
            SELECT "Id" INTO v_source_mail_account_id
            FROM "MailAccountSettings"
            ORDER BY "Id"
            LIMIT 1;
        END IF;

        -- Base SMTP (26)
        INSERT INTO "MailAccountSettings"
            ("Login", "Password", "Email", "EnableSsl",
             "Protocol", "Host", "Port", "AnonymousAuthentication")
        SELECT
            mas."Login",
            mas."Password",
            mas."Email",
            COALESCE(p."EnableSsl", mas."EnableSsl"),
            1,
            p."Host",
            p."Port",
            COALESCE(p."AnonymousAuthentication", false)
        FROM "MailAccountSettings" mas
        LEFT JOIN "MailAccountSettingsProtocol" p
            ON p."MailAccountSettingsId" = mas."Id"
           AND p."Protocol" = 1
        WHERE mas."Id" = v_source_mail_account_id
        RETURNING "Id" INTO v_base_smtp_id;

        -- Восстановление Settings 26-29 (ссылки на MailAccountSettings)
        UPDATE "Setting"
        SET "Value" = v_base_smtp_id::TEXT
        WHERE "SettingType" = 26;
        IF NOT FOUND THEN
            INSERT INTO "Setting" ("SettingType", "Value") VALUES (26, v_base_smtp_id::TEXT);
        END IF;

        -- Base IMAP (27)
        INSERT INTO "MailAccountSettings"
            ("Login", "Password", "Email", "EnableSsl",
             "Protocol", "Host", "Port", "AnonymousAuthentication")
        SELECT
            mas."Login",
            mas."Password",
            mas."Email",
            COALESCE(p."EnableSsl", mas."EnableSsl"),
            2,
            p."Host",
            p."Port",
            COALESCE(p."AnonymousAuthentication", false)
        FROM "MailAccountSettings" mas
        LEFT JOIN "MailAccountSettingsProtocol" p
            ON p."MailAccountSettingsId" = mas."Id"
           AND p."Protocol" = 2
        WHERE mas."Id" = v_source_mail_account_id
        RETURNING "Id" INTO v_base_imap_id;

        UPDATE "Setting"
        SET "Value" = v_base_imap_id::TEXT
        WHERE "SettingType" = 27;
        IF NOT FOUND THEN
            INSERT INTO "Setting" ("SettingType", "Value") VALUES (27, v_base_imap_id::TEXT);
        END IF;

        -- Different SMTP (28)
        INSERT INTO "MailAccountSettings"
            ("Login", "Password", "Email", "EnableSsl",
             "Protocol", "Host", "Port", "AnonymousAuthentication")
        SELECT
            p."Login",
            p."Password",
            p."Email",
            COALESCE(p."EnableSsl", false),
            1,
            p."Host",
            p."Port",
            COALESCE(p."AnonymousAuthentication", false)
        FROM "MailAccountSettings" mas
        LEFT JOIN "MailAccountSettingsProtocol" p
            ON p."MailAccountSettingsId" = mas."Id"
           AND p."Protocol" = 1
        WHERE mas."Id" = v_source_mail_account_id
        RETURNING "Id" INTO v_diff_smtp_id;

        UPDATE "Setting"
        SET "Value" = v_diff_smtp_id::TEXT
        WHERE "SettingType" = 28;
        IF NOT FOUND THEN
            INSERT INTO "Setting" ("SettingType", "Value") VALUES (28, v_diff_smtp_id::TEXT);
        END IF;

        -- Different IMAP (29)
        INSERT INTO "MailAccountSettings"
            ("Login", "Password", "Email", "EnableSsl",
             "Protocol", "Host", "Port", "AnonymousAuthentication")
        SELECT
            p."Login",
            p."Password",
            p."Email",
            COALESCE(p."EnableSsl", false),
            2,
            p."Host",
            p."Port",
            COALESCE(p."AnonymousAuthentication", false)
        FROM "MailAccountSettings" mas
        LEFT JOIN "MailAccountSettingsProtocol" p
            ON p."MailAccountSettingsId" = mas."Id"
           AND p."Protocol" = 2
        WHERE mas."Id" = v_source_mail_account_id
        RETURNING "Id" INTO v_diff_imap_id;

        UPDATE "Setting"
        SET "Value" = v_diff_imap_id::TEXT
        WHERE "SettingType" = 29;
        IF NOT FOUND THEN
            INSERT INTO "Setting" ("SettingType", "Value") VALUES (29, v_diff_imap_id::TEXT);
        END IF;

        -- Восстановление Office365 настроек в таблицу Setting
        SELECT "ExtendedSettings" INTO v_ext FROM "MailAccountSettings"
        WHERE "AuthenticationType" = 1 AND "ExtendedSettings" IS NOT NULL
        LIMIT 1;

        IF v_ext IS NOT NULL THEN
            -- UseOffice365 = true
            IF NOT EXISTS (SELECT 1 FROM "Setting" WHERE "SettingType" = 30) THEN
                INSERT INTO "Setting" ("SettingType", "Value") VALUES (30, 'true');
            ELSE
                UPDATE "Setting" SET "Value" = 'true' WHERE "SettingType" = 30;
            END IF;

            -- TenantId (31), ClientId (32), ClientSecret (33), UserObjectId (34)
            FOR v_i IN 0..3 LOOP
                v_setting_type := 31 + v_i;
                v_val := v_ext::json->'Settings'->v_i->>'Value';

                IF NOT EXISTS (SELECT 1 FROM "Setting" WHERE "SettingType" = v_setting_type) THEN
                    INSERT INTO "Setting" ("SettingType", "Value") VALUES (v_setting_type, v_val);
                ELSE
                    UPDATE "Setting" SET "Value" = v_val WHERE "SettingType" = v_setting_type;
                END IF;
            END LOOP;

            -- Office365UserEmail (35)
            v_val := NULL;
            SELECT "Email" INTO v_val FROM "MailAccountSettings"
            WHERE "AuthenticationType" = 1;

            IF v_val IS NOT NULL THEN
                IF NOT EXISTS (SELECT 1 FROM "Setting" WHERE "SettingType" = 35) THEN
                    INSERT INTO "Setting" ("SettingType", "Value") VALUES (35, v_val);
                ELSE
                    UPDATE "Setting" SET "Value" = v_val WHERE "SettingType" = 35;
                END IF;
            END IF;
        END IF;

        DELETE FROM "MailAccountSettings"
        WHERE "Id" NOT IN (
            SELECT v FROM (VALUES
                (v_base_smtp_id),
                (v_base_imap_id),
                (v_diff_smtp_id),
                (v_diff_imap_id)
            ) AS t(v)
            WHERE v IS NOT NULL
        );
    END IF;
END $$;
""");

            // Dropped only after the SQL block, which joins against it to get Host, Port, SSL and
            // credentials.
            migrationBuilder.DropTable(
                name: "MailAccountSettingsProtocol");

            // Returns Password from text to a 100-character varchar; stored passwords must fit
            // that length for the change to apply.
            migrationBuilder.AlterColumn<string>(
                name: "Password",
                table: "MailAccountSettings",
                type: "character varying(100)",
                maxLength: 100,
                nullable: true,
                oldClrType: typeof(string),
                oldType: "text",
                oldNullable: true);

            // The index is on AccessGroupId, so it is removed before that column.
            migrationBuilder.DropIndex(
                name: "IX_MailAccountSettings_AccessGroupId",
                table: "MailAccountSettings");

            // Account rows are no longer tied to an access group after this; the foreign key was
            // already dropped first.
            migrationBuilder.DropColumn(
                name: "AccessGroupId",
                table: "MailAccountSettings");

            // Account descriptions are discarded; none of them were copied into the rows kept by
            // the SQL block.
            migrationBuilder.DropColumn(
                name: "Description",
                table: "MailAccountSettings");

            // Dropped after the SQL block, which read the Office365 JSON from this column.
            migrationBuilder.DropColumn(
                name: "ExtendedSettings",
                table: "MailAccountSettings");

            // Account names are discarded; the copies made by the SQL block did not carry them.
            migrationBuilder.DropColumn(
                name: "Name",
                table: "MailAccountSettings");

            // Must stay until after the SQL block, which picks the Office365 row by
            // AuthenticationType = 1.
            migrationBuilder.DropColumn(
                name: "AuthenticationType",
                table: "MailAccountSettings");

            // Must stay until after the SQL block, which uses it to choose the source account.
            migrationBuilder.DropColumn(
                name: "IsDefault",
                table: "MailAccountSettings");

            // The audit columns are dropped last.
            migrationBuilder.DropColumn(
                name: "CreatedBy",
                table: "MailAccountSettings");

            // Creation timestamps are discarded with the other audit data.
            migrationBuilder.DropColumn(
                name: "CreatedOn",
                table: "MailAccountSettings");

            // The last editor's name is discarded with the other audit data.
            migrationBuilder.DropColumn(
                name: "ModifiedBy",
                table: "MailAccountSettings");

            // The last-modified timestamp is the final column removed; after this only the
            // restored protocol columns and the original account fields remain.
            migrationBuilder.DropColumn(
                name: "ModifiedOn",
                table: "MailAccountSettings");
        }
    }
}
