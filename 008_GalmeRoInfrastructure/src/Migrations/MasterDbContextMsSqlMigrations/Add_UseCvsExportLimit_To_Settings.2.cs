#pragma warning disable CA1814

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    public partial class Add_UseCvsExportLimit_To_Settings : Migration
    {
    }
}
