using Microsoft.EntityFrameworkCore.Migrations;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    public partial class RemoveOldProcessTable : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// EF Core creates migrations through this public parameterless constructor.
        /// </summary>
        public RemoveOldProcessTable()
        {
        }
    }
}
