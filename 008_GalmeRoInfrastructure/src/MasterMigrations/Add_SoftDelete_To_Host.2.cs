using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations;

/// <inheritdoc />
public partial class Add_SoftDelete_To_Host : Migration
{
}
