#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

/// <inheritdoc />
[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20250626104218_InitialView")]
[MasterVersion("3.2")]
public partial class InitialView : Migration
{
}
