/*
 * Wraps RPA parameter rows in the shared list envelope, with two constructors: one builds an empty
 * instance and one hands a prepared item list to the base.
 */
namespace GalmeRo.Contracts.Responses.V2.RpaParameters;

public sealed class RpaParameterListResponse : ListApiResponseBase<RpaParameterListResponseItem>
{
    public RpaParameterListResponse()
    {
    }

    public RpaParameterListResponse(List<RpaParameterListResponseItem> items) : base(items)
    {
    }
}

public sealed class RpaParameterListResponseItem
{
    public int Id { get; set; }
    public string Key { get; set; }
    public string Description { get; set; }
    public string Value { get; set; }
    public long? AccessGroupId { get; set; }
    /// <summary>
    /// Defaults to "Text" when nothing else is assigned.
    /// </summary>
    public string Type { get; set; } = "Text";
}
