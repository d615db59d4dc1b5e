using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2.1")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260415191605_Add_SuccessPeriod_To_TableSettings")]
    public partial class Add_SuccessPeriod_To_TableSettings : Migration
    {
    }
}
