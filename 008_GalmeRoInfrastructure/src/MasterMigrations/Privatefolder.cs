using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2")]
    public partial class Privatefolder : Migration
    {

    }
}
