using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [MasterVersion("3.2.1")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260525105850_Add_ExtendedSettings_To_TableSettings")]
    public partial class Add_ExtendedSettings_To_TableSettings : Migration
    {
    }
}
