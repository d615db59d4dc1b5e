using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    [DbContext(typeof(MasterDbContextMsSql))]
    [MasterVersion("3.2")]
    [Migration("20260319155441_Remove_ISoftDelete_From_Nuget")]
    public partial class Remove_ISoftDelete_From_Nuget : Migration
    {
    }
}
