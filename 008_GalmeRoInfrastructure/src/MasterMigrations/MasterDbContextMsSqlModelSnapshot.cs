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
    }
}
