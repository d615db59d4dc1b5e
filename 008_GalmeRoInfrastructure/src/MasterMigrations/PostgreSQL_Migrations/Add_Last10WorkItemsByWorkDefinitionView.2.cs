using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    [MasterVersion("3.2.1")]
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260415140915_Add_Last10WorkItemsByWorkDefinitionView")]
    public partial class Add_Last10WorkItemsByWorkDefinitionView : Migration
    {
    }
}
