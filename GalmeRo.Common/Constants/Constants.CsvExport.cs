/*
 * Default cap of 10,000 records for a CSV export.
 */
namespace GalmeRo.Common.Constants
{
    public static class CsvExport
    {
        public const int DEFAULT_CSV_EXPORT_RECORDS_LIMIT = 10_000;
    }
}
