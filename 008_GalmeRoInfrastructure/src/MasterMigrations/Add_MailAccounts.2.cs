using GalmeRo.Infrastructure.Attributes;
using GalmeRo.Infrastructure.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

#nullable disable

namespace GalmeRo.Infrastructure.MasterMigrations
{
    /// <inheritdoc />
    public partial class Add_MailAccounts : Migration
    {
    }
}
