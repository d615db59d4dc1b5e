using Microsoft.EntityFrameworkCore.Migrations;


namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations;

/// <inheritdoc />
public partial class Add_SuccessPeriod_To_TableSettings : Migration
{

}
