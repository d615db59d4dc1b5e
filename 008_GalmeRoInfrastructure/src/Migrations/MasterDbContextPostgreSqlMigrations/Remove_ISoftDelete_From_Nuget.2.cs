namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations
{
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Infrastructure;

    using GalmeRo.Infrastructure.Data;
    using GalmeRo.Infrastructure.Attributes;

    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260319155050_Remove_ISoftDelete_From_Nuget")]
    public partial class Remove_ISoftDelete_From_Nuget : Migration
    {
    }
}
