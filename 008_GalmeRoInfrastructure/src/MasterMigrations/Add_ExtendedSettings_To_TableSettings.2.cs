using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2.1")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260525105745_Add_ExtendedSettings_To_TableSettings")]
    public partial class Add_ExtendedSettings_To_TableSettings : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection through this public parameterless constructor;
        /// the schema steps live in the other partial parts.
        /// </summary>
        public Add_ExtendedSettings_To_TableSettings()
        {
        }
    }
}
