using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

[MasterVersion("3.2")]
[DbContext(typeof(MasterDbContextPostgreSql))]
[Migration("20251028115351_RemoveOldProcessTable")]
public partial class RemoveOldProcessTable : Migration
{
}
