using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260129153831_Add_Nuget_Entities")]
    public partial class Add_Nuget_Entities : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The packages table starts with the soft-delete columns and a unique (Name, Version)
            // index; later migrations drop the former and move the index to NormalizedName.
            migrationBuilder.CreateTable(
                name: "NugetApiKey",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Key = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    // NugetApiKey stands alone: no foreign key ties it to packages or users, and
                    // Key may be null.
                    table.PrimaryKey("PK_NugetApiKey", x => x.Id);
                });

            // Authors, licenses and tags each hold only an identity id and a nullable Name.
            // Nothing here makes a name unique, so the same name can appear in several rows, and
            // code that reuses rows must look them up itself.
            migrationBuilder.CreateTable(
                name: "NugetAuthor",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetAuthor", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "NugetLicense",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetLicense", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "NugetTag",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetTag", x => x.Id);
                });

            // This table is created after NugetLicense because its LicenseId foreign key needs
            // that table to exist first.
            migrationBuilder.CreateTable(
                name: "NugetPackage",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Version = table.Column<string>(type: "text", nullable: true),
                    NormalizedVersionString = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    LicenseId = table.Column<long>(type: "bigint", nullable: true),
                    CreatedOn = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    DeletedAt = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetPackage", x => x.Id);
                    // No referential action is given, so PostgreSQL rejects deleting a license
                    // that a package still references. A null LicenseId is allowed and means no
                    // license.
                    table.ForeignKey(
                        name: "FK_NugetPackage_NugetLicense_LicenseId",
                        column: x => x.LicenseId,
                        principalTable: "NugetLicense",
                        principalColumn: "Id");
                });

            // NugetFile has no foreign key to NugetPackage. It is tied only to a WarehouseSetting
            // row, and both FileId and FileData_Data are nullable, so nothing here requires either
            // one to be set.
            migrationBuilder.CreateTable(
                name: "NugetFile",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    FileType = table.Column<int>(type: "integer", nullable: false),
                    FileId = table.Column<Guid>(type: "uuid", nullable: true),
                    HashSum = table.Column<string>(type: "text", nullable: true),
                    Size = table.Column<long>(type: "bigint", nullable: false),
                    SettingId = table.Column<long>(type: "bigint", nullable: false),
                    FileData_Data = table.Column<byte[]>(type: "bytea", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetFile", x => x.Id);
                    // WarehouseSetting must already exist when this runs, or Up fails. Deleting a
                    // setting deletes all of its files.
                    table.ForeignKey(
                        name: "FK_NugetFile_WarehouseSetting_SettingId",
                        column: x => x.SettingId,
                        principalTable: "WarehouseSetting",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This is the join table for authors and packages. Deleting either an author or a
            // package removes its link rows.
            migrationBuilder.CreateTable(
                name: "NugetAuthorLinks",
                columns: table => new
                {
                    AuthorsId = table.Column<long>(type: "bigint", nullable: false),
                    PackagesId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key rejects a duplicate author–package pair. Because it leads
                    // with AuthorsId, lookups by author can use it, while lookups by package need
                    // the PackagesId index created below.
                    table.PrimaryKey("PK_NugetAuthorLinks", x => new { x.AuthorsId, x.PackagesId });
                    table.ForeignKey(
                        name: "FK_NugetAuthorLinks_NugetAuthor_AuthorsId",
                        column: x => x.AuthorsId,
                        principalTable: "NugetAuthor",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_NugetAuthorLinks_NugetPackage_PackagesId",
                        column: x => x.PackagesId,
                        principalTable: "NugetPackage",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Dependencies, package types and target frameworks are child rows that are deleted
            // with their package. Nothing stops the same Name or Moniker appearing twice for one
            // package.
            migrationBuilder.CreateTable(
                name: "NugetPackageDependency",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PackageId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true),
                    VersionRange = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetPackageDependency", x => x.Id);
                    table.ForeignKey(
                        name: "FK_NugetPackageDependency_NugetPackage_PackageId",
                        column: x => x.PackageId,
                        principalTable: "NugetPackage",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "NugetPackageType",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PackageId = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetPackageType", x => x.Id);
                    table.ForeignKey(
                        name: "FK_NugetPackageType_NugetPackage_PackageId",
                        column: x => x.PackageId,
                        principalTable: "NugetPackage",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The key leads with PackagesId here, the reverse of NugetAuthorLinks, so the separate
            // index goes on TagsId instead.
            migrationBuilder.CreateTable(
                name: "NugetTagLinks",
                columns: table => new
                {
                    PackagesId = table.Column<long>(type: "bigint", nullable: false),
                    TagsId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetTagLinks", x => new { x.PackagesId, x.TagsId });
                    table.ForeignKey(
                        name: "FK_NugetTagLinks_NugetPackage_PackagesId",
                        column: x => x.PackagesId,
                        principalTable: "NugetPackage",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_NugetTagLinks_NugetTag_TagsId",
                        column: x => x.TagsId,
                        principalTable: "NugetTag",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "NugetTargetFramework",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PackageId = table.Column<long>(type: "bigint", nullable: false),
                    Moniker = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NugetTargetFramework", x => x.Id);
                    table.ForeignKey(
                        name: "FK_NugetTargetFramework_NugetPackage_PackageId",
                        column: x => x.PackageId,
                        principalTable: "NugetPackage",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not index foreign-key columns on its own. These indexes keep joins
            // and cascading deletes from scanning whole child tables.
            migrationBuilder.CreateIndex(
                name: "IX_NugetAuthorLinks_PackagesId",
                table: "NugetAuthorLinks",
                column: "PackagesId");

            migrationBuilder.CreateIndex(
                name: "IX_NugetFile_SettingId",
                table: "NugetFile",
                column: "SettingId");

            migrationBuilder.CreateIndex(
                name: "IX_NugetPackageDependency_PackageId",
                table: "NugetPackageDependency",
                column: "PackageId");

            migrationBuilder.CreateIndex(
                name: "IX_NugetPackageType_PackageId",
                table: "NugetPackageType",
                column: "PackageId");

            migrationBuilder.CreateIndex(
                name: "IX_NugetPackage_LicenseId",
                table: "NugetPackage",
                column: "LicenseId");

            // Uniqueness is on the exact text, so "Foo" 1.0 and "foo" 1.0 both fit. NULLs count as
            // distinct in a PostgreSQL unique index by default, so rows with a null Name or
            // Version are never rejected as duplicates.
            migrationBuilder.CreateIndex(
                name: "IX_NugetPackage_Name_Version",
                table: "NugetPackage",
                columns: new[] { "Name", "Version" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_NugetTagLinks_TagsId",
                table: "NugetTagLinks",
                column: "TagsId");

            migrationBuilder.CreateIndex(
                name: "IX_NugetTargetFramework_PackageId",
                table: "NugetTargetFramework",
                column: "PackageId");
        }
    }
}
