using Microsoft.EntityFrameworkCore.Migrations;

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextPostgreSqlMigrations;

public partial class Remove_Unigue_Index_For_AccessGroup : Migration
{
}
