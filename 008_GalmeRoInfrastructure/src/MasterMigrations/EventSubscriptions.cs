using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260403063046_EventSubscriptions")]
    public partial class EventSubscriptions : Migration
    {
    }
}
