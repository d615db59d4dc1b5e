namespace GalmeRo.BusinessLogic.Exceptions;

/// <summary>
/// Kind of entity whose deletion is blocked by references (see ReferencesFoundException).
/// </summary>
public enum ReferenceType
{
    Project,
    RPAParameter,
    Process,
    Queue
}
