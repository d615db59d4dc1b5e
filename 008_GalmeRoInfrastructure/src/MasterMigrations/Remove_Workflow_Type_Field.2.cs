using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [DbContext(typeof(MasterDbContextMsSql))]
    [MasterVersion("3.2")]
    [Migration("20251001125225_Remove_Workflow_Type_Field")]

    public partial class Remove_Workflow_Type_Field : Migration
    {
    }
}
