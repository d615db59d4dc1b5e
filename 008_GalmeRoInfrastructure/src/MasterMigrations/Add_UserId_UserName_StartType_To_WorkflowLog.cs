using Microsoft.EntityFrameworkCore.Migrations;

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    public partial class Add_UserId_UserName_StartType_To_WorkflowLog : Migration
    {
    }
}
