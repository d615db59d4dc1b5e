#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [MasterVersion("3.2.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260609104153_Add_UseCvsExportLimit_To_Settings")]
    public partial class Add_UseCvsExportLimit_To_Settings : Migration
    {
    }
}
