using Microsoft.EntityFrameworkCore.Migrations;

namespace GalmeRo.Infrastructure.MasterMigrations;

public partial class Add_AuditLog_Detailed_Fields : Migration
{
}
