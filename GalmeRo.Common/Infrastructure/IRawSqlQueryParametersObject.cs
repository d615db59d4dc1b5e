namespace GalmeRo.Common.Infrastructure;

/// <summary>
/// Marks the parameters object of an IRawSqlQuery.
/// </summary>
public interface IRawSqlQueryParametersObject
{
}
