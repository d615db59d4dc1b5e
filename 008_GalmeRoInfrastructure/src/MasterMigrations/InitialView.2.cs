using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;


namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2")]
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(GalmeRo.Infrastructure.Data.MasterDbContextMsSql))]
    [Migration("20250626103604_InitialView")]
    public partial class InitialView : Migration
    {
    }
}
