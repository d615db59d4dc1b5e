using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <summary>
    /// Provides database migration functionality to add detailed fields to the AuditLog table for PostgreSQL.
    /// </summary>
    public partial class Add_AuditLog_Detailed_Fields : Migration
    {
    }
}
