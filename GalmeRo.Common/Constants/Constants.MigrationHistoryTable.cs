/*
 * Migration history table names for three contexts; the values repeat those in Database.
 */
namespace GalmeRo.Common.Constants
{
    public static class MigrationHistoryTable
    {
        public const string IdentityServer = "__EFApplicationMigrationsHistory";
        public const string Master = "__EFMigrationsHistory";
        public const string DataProtection = "__EFDataProtectionMigrationsHistory";
    }
}
