/*
 * Reshapes the master database's MailAccountSettings table so that one account row keeps the name,
 * credentials, audit and access data, while host, port and SSL details for each protocol move into
 * a new MailAccountSettingsProtocol child table. Up first adds the new columns and the child
 * table, then runs one SQL batch that moves existing data into that shape, and only then drops the
 * old Host, Port, Protocol and AnonymousAuthentication columns, which the batch still reads and
 * writes. The batch folds all existing accounts into one default account, chosen from ids stored
 * in the Setting table. It gives that account protocol rows, and how credentials are handled
 * depends on the SettingType 7 and SettingType 30 flags. Finally it adds a non-default copy of
 * that account together with its protocol rows.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260411162041_Add_MailAccounts")]
    public partial class Add_MailAccounts : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The audit "By" columns are nullable, so rows that already exist get NULL.
            migrationBuilder.AddColumn<string>(
                name: "CreatedBy",
                table: "MailAccountSettings",
                type: "nvarchar(max)",
                nullable: true);

            // CreatedOn is non-nullable, so existing rows are filled with DateTime's minimum value
            // as the default; nothing in this migration sets a real value for them.
            migrationBuilder.AddColumn<DateTime>(
                name: "CreatedOn",
                table: "MailAccountSettings",
                type: "datetime2",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<string>(
                name: "ModifiedBy",
                table: "MailAccountSettings",
                type: "nvarchar(max)",
                nullable: true);

            // ModifiedOn stays nullable, so existing rows are simply left with NULL.
            migrationBuilder.AddColumn<DateTime>(
                name: "ModifiedOn",
                table: "MailAccountSettings",
                type: "datetime2",
                nullable: true);

            // Name is capped at 100 characters; the data batch sets it to 'Base' on the account it
            // keeps, and other rows stay NULL until the batch deletes them.
            migrationBuilder.AddColumn<string>(
                name: "Name",
                table: "MailAccountSettings",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            // Description is nullable, and the batch never sets it, so it only carries over into
            // the copied account.
            migrationBuilder.AddColumn<string>(
                name: "Description",
                table: "MailAccountSettings",
                type: "nvarchar(max)",
                nullable: true);

            // AccessGroupId is linked to AccessGroup by the index and foreign key further down;
            // the batch never assigns it, so existing accounts end up with no group.
            migrationBuilder.AddColumn<long>(
                name: "AccessGroupId",
                table: "MailAccountSettings",
                type: "bigint",
                nullable: true);

            // ExtendedSettings gets a JSON document from the batch only when the SettingType 30
            // value is 'true'; otherwise the kept account's value is set to NULL.
            migrationBuilder.AddColumn<string>(
                name: "ExtendedSettings",
                table: "MailAccountSettings",
                type: "nvarchar(max)",
                nullable: true);

            // Non-nullable with default 0 for existing rows; the batch sets 1 on the kept account
            // when the SettingType 30 flag is on, and 0 otherwise.
            migrationBuilder.AddColumn<int>(
                name: "AuthenticationType",
                table: "MailAccountSettings",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Defaults to false; the batch sets 1 only on the kept account and inserts the copy
            // with 0, so the batch's final lookup by IsDefault = 1 finds the kept row.
            migrationBuilder.AddColumn<bool>(
                name: "IsDefault",
                table: "MailAccountSettings",
                type: "bit",
                nullable: false,
                defaultValue: false);

            // Widens Password from nvarchar(100) to nvarchar(max) before the batch runs, matching
            // the nvarchar(max) Password column of the new protocol table that values are copied
            // into.
            migrationBuilder.AlterColumn<string>(
                name: "Password",
                table: "MailAccountSettings",
                type: "nvarchar(max)",
                nullable: true,
                oldClrType: typeof(string),
                oldType: "nvarchar(100)",
                oldMaxLength: 100,
                oldNullable: true);

            // Holds one row per protocol of an account; Id is an identity starting at 1 with step
            // 1, and Port is non-nullable, which is why the batch skips source rows whose Port is
            // NULL.
            migrationBuilder.CreateTable(
                name: "MailAccountSettingsProtocol",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    MailAccountSettingsId = table.Column<long>(type: "bigint", nullable: false),
                    Protocol = table.Column<int>(type: "int", nullable: false),
                    Host = table.Column<string>(type: "nvarchar(50)", maxLength: 50, nullable: true),
                    Port = table.Column<int>(type: "int", nullable: false),
                    EnableSsl = table.Column<bool>(type: "bit", nullable: false),
                    AnonymousAuthentication = table.Column<bool>(type: "bit", nullable: false),
                    Login = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true),
                    Password = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Email = table.Column<string>(type: "nvarchar(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MailAccountSettingsProtocol", x => x.Id);
                    // With cascade delete, removing an account removes its protocol rows. Every
                    // protocol row the batch inserts points at the kept account or at its copy, so
                    // the batch's DELETE of all other accounts removes none of them.
                    table.ForeignKey(
                        name: "MailAccountSettingProtocol",
                        column: x => x.MailAccountSettingsId,
                        principalTable: "MailAccountSettings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Index backing the AccessGroup foreign key added below.
            migrationBuilder.CreateIndex(
                name: "IX_MailAccountSettings_AccessGroupId",
                table: "MailAccountSettings",
                column: "AccessGroupId");

            // Index for looking up the protocol rows of one account through the cascade foreign
            // key.
            migrationBuilder.CreateIndex(
                name: "IX_MailAccountSettingsProtocol_MailAccountSettingsId",
                table: "MailAccountSettingsProtocol",
                column: "MailAccountSettingsId");

            // No onDelete is passed here, unlike the protocol foreign key, so deleting an
            // AccessGroup does not cascade to accounts.
            migrationBuilder.AddForeignKey(
                name: "FK_MailAccountSettings_AccessGroup_AccessGroupId",
                table: "MailAccountSettings",
                column: "AccessGroupId",
                principalTable: "AccessGroup",
                principalColumn: "Id");

            // Does nothing if MailAccountSettings is empty. The kept account is the first non-null
            // id read from SettingType 26, 27, 28 and 29, or else the lowest Id; for example, if
            // 26 is empty and 27 holds 5, the kept account is 5. If SettingType 7 is 'true', rows
            // for the 28 and 29 ids are copied as Protocol 1 and 2 with their credentials, and the
            // account's Login, Email and Password are cleared. Otherwise the 26 and 27 rows are
            // copied without credentials, and Login, Password, Email and EnableSsl are taken from
            // the first of those two rows, or from the kept row itself, that has a Login or an
            // Email.
            migrationBuilder.Sql(@"IF EXISTS (SELECT 1 FROM [MailAccountSettings])
BEGIN
    DECLARE @useOffice365 BIT = 0;
    IF EXISTS (SELECT 1 FROM [Setting] WHERE [SettingType] = 30 AND LOWER([Value]) = 'true')
        SET @useOffice365 = 1;

    -- Читаем ссылки на MailAccountSettings из Setting 26-29
    DECLARE @baseSmtpId BIGINT, @baseImapId BIGINT, @diffSmtpId BIGINT, @diffImapId BIGINT, @oldMailAccountSettingsId BIGINT;
    SELECT @baseSmtpId = TRY_CAST([Value] AS BIGINT) FROM [Setting] WHERE [SettingType] = 26 AND [Value] IS NOT NULL AND [Value] != '';
    SELECT @baseImapId = TRY_CAST([Value] AS BIGINT) FROM [Setting] WHERE [SettingType] = 27 AND [Value] IS NOT NULL AND [Value] != '';
    SELECT @diffSmtpId = TRY_CAST([Value] AS BIGINT) FROM [Setting] WHERE [SettingType] = 28 AND [Value] IS NOT NULL AND [Value] != '';
    SELECT @diffImapId = TRY_CAST([Value] AS BIGINT) FROM [Setting] WHERE [SettingType] = 29 AND [Value] IS NOT NULL AND [Value] != '';

    DECLARE @useDifferent BIT = 0;
    SELECT @useDifferent = 1 FROM [Setting] WHERE [SettingType] = 7 AND [Value] IS NOT NULL AND [Value] = 'true';

    -- Определяем keeper-ы для каждой группы
    DECLARE @targetMailAccountId BIGINT = COALESCE(@baseSmtpId, @baseImapId, @diffSmtpId, @diffImapId);
    IF @targetMailAccountId IS NULL
    BEGIN
        SELECT TOP 1 @targetMailAccountId = [Id]
        FROM [MailAccountSettings]
        ORDER BY [Id];
    END

    -- ExtendedSettings из Setting для Office365
    DECLARE @extSettings NVARCHAR(MAX) = NULL;
    IF @useOffice365 = 1
    BEGIN
        DECLARE @tenantId NVARCHAR(MAX), @clientId NVARCHAR(MAX),
                @clientSecret NVARCHAR(MAX), @userObjectId NVARCHAR(MAX),
                @o365Email NVARCHAR(MAX);
        SELECT @tenantId = [Value] FROM [Setting] WHERE [SettingType] = 31;
        SELECT @clientId = [Value] FROM [Setting] WHERE [SettingType] = 32;
        SELECT @clientSecret = [Value] FROM [Setting] WHERE [SettingType] = 33;
        SELECT @userObjectId = [Value] FROM [Setting] WHERE [SettingType] = 34;
        SELECT @o365Email = [Value] FROM [Setting] WHERE [SettingType] = 35;

        SET @extSettings = '{""Settings"":['
            + '{""Name"":""TenantId"",""Value"":""' + ISNULL(STRING_ESCAPE(@tenantId, 'json'), '') + '""},'
            + '{""Name"":""ClientId"",""Value"":""' + ISNULL(STRING_ESCAPE(@clientId, 'json'), '') + '""},'
            + '{""Name"":""ClientSecret"",""Value"":""' + ISNULL(STRING_ESCAPE(@clientSecret, 'json'), '') + '""},'
            + '{""Name"":""UserObjectId"",""Value"":""' + ISNULL(STRING_ESCAPE(@userObjectId, 'json'), '') + '""}'
            + ']}';
    END

    IF @targetMailAccountId IS NOT NULL
    BEGIN
        IF @useOffice365 = 0
        BEGIN
            IF @useDifferent = 1
            BEGIN
                IF @diffSmtpId IS NOT NULL
                    INSERT INTO [MailAccountSettingsProtocol]
                        ([MailAccountSettingsId], [Protocol], [Host], [Port],
                         [EnableSsl], [AnonymousAuthentication], [Login], [Password], [Email])
                    SELECT @targetMailAccountId, 1, [Host], [Port],
                           [EnableSsl], [AnonymousAuthentication], [Login], [Password], [Email]
                    FROM [MailAccountSettings] WHERE [Id] = @diffSmtpId AND [Port] IS NOT NULL;

                IF @diffImapId IS NOT NULL
                    INSERT INTO [MailAccountSettingsProtocol]
                        ([MailAccountSettingsId], [Protocol], [Host], [Port],
                         [EnableSsl], [AnonymousAuthentication], [Login], [Password], [Email])
                    SELECT @targetMailAccountId, 2, [Host], [Port],
                           [EnableSsl], [AnonymousAuthentication], [Login], [Password], [Email]
                    FROM [MailAccountSettings] WHERE [Id] = @diffImapId AND [Port] IS NOT NULL;
            END
            ELSE
            BEGIN
                IF @baseSmtpId IS NOT NULL
                    INSERT INTO [MailAccountSettingsProtocol]
                        ([MailAccountSettingsId], [Protocol], [Host], [Port],
                         [EnableSsl], [AnonymousAuthentication])
                    SELECT @targetMailAccountId, 1, [Host], [Port],
                           [EnableSsl], [AnonymousAuthentication]
                    FROM [MailAccountSettings] WHERE [Id] = @baseSmtpId AND [Port] IS NOT NULL;

                IF @baseImapId IS NOT NULL
                    INSERT INTO [MailAccountSettingsProtocol]
                        ([MailAccountSettingsId], [Protocol], [Host], [Port],
                         [EnableSsl], [AnonymousAuthentication])
                    SELECT @targetMailAccountId, 2, [Host], [Port],
                           [EnableSsl], [AnonymousAuthentication]
                    FROM [MailAccountSettings] WHERE [Id] = @baseImapId AND [Port] IS NOT NULL;

                UPDATE target SET
                    [Login] = COALESCE(src.[Login], target.[Login]),
                    [Password] = COALESCE(src.[Password], target.[Password]),
                    [Email] = COALESCE(src.[Email], target.[Email]),
                    [EnableSsl] = COALESCE(src.[EnableSsl], target.[EnableSsl])
                FROM [MailAccountSettings] target
                OUTER APPLY (
                    SELECT TOP 1 [Login], [Password], [Email], [EnableSsl]
                    FROM [MailAccountSettings]
                    WHERE [Id] IN (@baseSmtpId, @baseImapId, @targetMailAccountId)
                      AND (
                          ([Login] IS NOT NULL AND [Login] != '')
                          OR ([Email] IS NOT NULL AND [Email] != '')
                      )
                    ORDER BY CASE [Id]
                        WHEN @baseSmtpId THEN 0
                        WHEN @baseImapId THEN 1
                        ELSE 2
                    END
                ) src
                WHERE target.[Id] = @targetMailAccountId;
            END
        END

        UPDATE [MailAccountSettings] SET
            [Name] = N'Base',
            [AuthenticationType] = CASE WHEN @useOffice365 = 1 THEN 1 ELSE 0 END,
            [IsDefault] = 1,
            [ExtendedSettings] = @extSettings
        WHERE [Id] = @targetMailAccountId;

        IF @useOffice365 = 1
        BEGIN
            UPDATE [MailAccountSettings] SET
                [Login] = NULL, [Email] = @o365Email, [Password] = NULL, [EnableSsl] = 0
            WHERE [Id] = @targetMailAccountId;
        END
        ELSE IF @useDifferent = 1
        BEGIN
            UPDATE [MailAccountSettings] SET
                [Login] = NULL, [Email] = NULL, [Password] = NULL, [EnableSsl] = 0
            WHERE [Id] = @targetMailAccountId;
        END

        DELETE FROM [MailAccountSettings]
        WHERE [Id] <> @targetMailAccountId;
    END

    -- Копия настроек для использования в процессах
    DECLARE @newMailAccountSettingsTableId TABLE (Id BIGINT);

    SELECT @oldMailAccountSettingsId = [Id]
    FROM [MailAccountSettings]
    WHERE [IsDefault] = 1;

    INSERT INTO [MailAccountSettings]
        ([Login], [Password], [Email], [EnableSsl], [CreatedBy], [CreatedOn], [ModifiedBy], [ModifiedOn], [Name], [Description], [AccessGroupId], [ExtendedSettings], [AuthenticationType], [IsDefault], [Protocol], [AnonymousAuthentication])
    OUTPUT INSERTED.[Id] INTO @newMailAccountSettingsTableId
    SELECT 
        [Login], [Password], [Email], [EnableSsl], [CreatedBy], [CreatedOn], [ModifiedBy], [ModifiedOn], [Name], [Description], [AccessGroupId], [ExtendedSettings], [AuthenticationType], 0, 0, 0
    FROM [MailAccountSettings]
    WHERE [Id] = @oldMailAccountSettingsId;

    INSERT INTO [MailAccountSettingsProtocol]
        ([MailAccountSettingsId], [Protocol], [Host], [Port], [EnableSsl], [AnonymousAuthentication], [Login], [Password], [Email])
    SELECT 
        (SELECT [Id] FROM @newMailAccountSettingsTableId), [Protocol], [Host], [Port], [EnableSsl], [AnonymousAuthentication], [Login], [Password], [Email]
    FROM [MailAccountSettingsProtocol]
    WHERE [MailAccountSettingsId] = @oldMailAccountSettingsId;
END", suppressTransaction: false);

            // These drops must come after the batch, because it reads Host and Port from the old
            // rows when it builds protocol rows.
            migrationBuilder.DropColumn(
                name: "Host",
                table: "MailAccountSettings");

            // After this drop, the Port IS NOT NULL filter in the batch has nothing left to test,
            // so the batch cannot run later against this schema.
            migrationBuilder.DropColumn(
                name: "Port",
                table: "MailAccountSettings");

            // The batch still inserts 0 into Protocol for the copied account, so this column must
            // still exist while the batch runs.
            migrationBuilder.DropColumn(
                name: "Protocol",
                table: "MailAccountSettings");

            // Dropped last for the same reason: the batch reads AnonymousAuthentication from the
            // old rows and writes 0 into it for the copied account.
            migrationBuilder.DropColumn(
                name: "AnonymousAuthentication",
                table: "MailAccountSettings");
        }
    }
}
