#nullable disable

using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextPostgreSql))] // PostgreSQL-Variante
    [Migration("20251001125354_Remove_Workflow_Type_Field")]
    public partial class Remove_Workflow_Type_Field : Migration
    {
    }
}
