using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    // No piece gives this migration's id or operations, in either engine, so it stays out of the
    // chain: abstract, EF Core neither finds nor runs it.
    [MasterVersion("3.2")]
    public abstract partial class Privatefolder : Migration
    {

    }
}
