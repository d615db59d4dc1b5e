using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations

{
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20250812083503_Add_Missing_ID_Fields")]
    [MasterVersion("3.2")]
    public partial class Add_Missing_ID_Fields : Migration
    {
    }
}
