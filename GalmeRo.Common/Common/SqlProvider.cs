/*
 * Database provider choices, with None as the zero default.
 */
namespace GalmeRo.Common.Common;

public enum SqlProvider
{
    None,
    MSSQL,
    PostgreSQL
}
