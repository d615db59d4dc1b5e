namespace GalmeRo.Common.Infrastructure;

/// <summary>
/// Raw SQL for one provider (marked with SqlProviderAttribute); values reach the SQL as
/// parameters through the FormattableString.
/// </summary>
public interface IRawSqlQuery<TParams> where TParams : IRawSqlQueryParametersObject
{
    FormattableString GetQueryString(TParams parameters);
}
