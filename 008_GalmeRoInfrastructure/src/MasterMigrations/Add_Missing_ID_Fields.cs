using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    public partial class Add_Missing_ID_Fields : Migration
    {
    }
}
