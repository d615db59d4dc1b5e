using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20251205123234_MasterUserView_ID_ColumnType")]
    public partial class MasterUserView_ID_ColumnType : Migration
    {
    }
}
