#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional
#pragma warning disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    public partial class Remove_AccessGroup_From_ScheduleType : Migration
    {
    }
}
