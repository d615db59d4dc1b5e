using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
	public partial class MasterUserView_ID_ColumnType : Migration
	{
	}
}
