using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    partial class MasterDbContextPostgreSqlModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// The model snapshot is declared partial, so this constructor only exists to allow
        /// construction; the model itself is built elsewhere in the partial class.
        /// </summary>
        public MasterDbContextPostgreSqlModelSnapshot()
        {
        }

        /// <summary>
        /// Not filled: the snapshot carries no [DbContext] attribute, so MigrateAsync does not look
        /// for it; the chain of migrations alone builds the schema.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
        }
    }
}
