using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [GalmeRo.Infrastructure.Attributes.MasterVersion("3.2")]
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(GalmeRo.Infrastructure.Data.MasterDbContextMsSql))]
    [Migration("20250716131356_ViewsForWorkDefinitions")]
    public partial class ViewsForWorkDefinitions : Migration
    {
    }
}
