using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    public partial class Add_ActiveDirectoryEnabled_To_Setting : Migration
    {
    }
}
