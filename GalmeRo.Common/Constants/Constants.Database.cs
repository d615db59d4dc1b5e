/*
 * Database settings: a default command timeout in seconds, configuration keys under the
 * "Database:" section, and migration history table names per context.
 */
namespace GalmeRo.Common.Constants
{
    public static class Database
    {
        public const int DEFAULT_COMMAND_TIMEOUT = 180;        // seconds

        public const string Provider = "Database:Provider";
        public const string ConnectionString = "Database:ConnectionString";
        public const string SecureConnection = "Database:SecureConnection";
        public const string Schema = "Database:SchemaName";
        public const string CommandTimeout = "Database:CommandTimeout";

        /// <summary>
        /// The first three names equal those in MigrationHistoryTable; changing one class does not
        /// change the other.
        /// </summary>
        public const string ApplicationContextMigrationHistoryTable = "__EFApplicationMigrationsHistory";
        public const string RobotizationContextMigrationHistoryTable = "__EFMigrationsHistory";
        public const string DataProtectionContextMigrationHistoryTable = "__EFDataProtectionMigrationsHistory";
        public const string ElsaWorkflowContextMigrationHistoryTable = "__EFElsaWorkflowMigrationsHistory";
    }
}
