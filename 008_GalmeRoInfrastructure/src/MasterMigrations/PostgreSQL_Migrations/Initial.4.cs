using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250626103953_Initial")]
    [MasterVersion("3.2")]
    public partial class Initial : Migration
    {
    }
}
