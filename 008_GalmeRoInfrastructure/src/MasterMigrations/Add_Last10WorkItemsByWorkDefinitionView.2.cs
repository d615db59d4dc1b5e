using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.MasterMigrations;

[DbContext(typeof(MasterDbContextMsSql))]
[Migration("20260415140713_Add_Last10WorkItemsByWorkDefinitionView")]
[MasterVersion("3.2.1")]
public partial class Add_Last10WorkItemsByWorkDefinitionView : Migration {
}
