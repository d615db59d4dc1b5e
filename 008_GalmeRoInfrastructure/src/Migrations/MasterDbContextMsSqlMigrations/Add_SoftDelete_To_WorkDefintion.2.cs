using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.Attributes;

#nullable disable

namespace GalmeRo.Infrastructure.Migrations.MasterDbContextMsSqlMigrations
{
    /// <inheritdoc />
    public partial class Add_SoftDelete_To_WorkDefintion : Migration
    {
    }
}
