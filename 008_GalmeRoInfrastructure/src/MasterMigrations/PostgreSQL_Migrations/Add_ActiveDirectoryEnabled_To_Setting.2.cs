#nullable disable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [GalmeRo.Infrastructure.Attributes.MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251124151339_Add_ActiveDirectoryEnabled_To_Setting")]
    public partial class Add_ActiveDirectoryEnabled_To_Setting : Migration
    {
    }
}
