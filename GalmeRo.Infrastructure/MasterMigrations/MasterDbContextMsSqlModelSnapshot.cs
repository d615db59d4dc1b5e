using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [DbContext(typeof(MasterDbContextMsSql))]
    partial class MasterDbContextMsSqlModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// EF Core tooling creates this snapshot through reflection when comparing models for a new
        /// migration, so keep a public parameterless constructor.
        /// </summary>
        public MasterDbContextMsSqlModelSnapshot()
        {
        }

        /// <summary>
        /// Left empty: EF Core applies migrations from their own Up and Down, and reads the snapshot
        /// only to compare models (the base of the tools' next migration, and the pending model
        /// changes warning, which the context's configuration ignores).
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
        }
    }
}
