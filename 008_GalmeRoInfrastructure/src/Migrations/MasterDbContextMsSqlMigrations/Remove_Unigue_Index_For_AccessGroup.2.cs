using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260803145034_Remove_Unigue_Index_For_AccessGroup")]
    public partial class Remove_Unigue_Index_For_AccessGroup : Migration
    {
    }
}
