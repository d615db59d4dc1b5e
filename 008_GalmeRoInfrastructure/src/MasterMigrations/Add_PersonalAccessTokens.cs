using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    [MasterVersion("3.2")]
    [DbContext(typeof(MasterDbContextMsSql))]
    [Migration("20260330133200_Add_PersonalAccessTokens")]
    public partial class Add_PersonalAccessTokens : Migration
    {
    }
}
