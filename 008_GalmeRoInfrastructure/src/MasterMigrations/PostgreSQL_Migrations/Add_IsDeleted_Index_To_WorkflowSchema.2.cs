using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations.PostgreSQL_Migrations
{
    /// <inheritdoc />
    
    [DbContext(typeof(MasterDbContextPostgreSql))]
    [Migration("20260312114207_Add_IsDeleted_Index_To_WorkflowSchema")]
    [MasterVersion("3.2")]
    public partial class Add_IsDeleted_Index_To_WorkflowSchema : Migration
    {
    }
}
