/*
 * Mutable record of a keyed parameter whose string Value is interpreted according to the nested
 * DataTypes enum.
 */
namespace GalmeRo.Workflows.Contracts.Models.DataAccess;

public sealed record RpaParameterModel
{
    public long Id { get; set; }

    public string? Key { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// An unset value is Text, the enum's zero member.
    /// </summary>
    public DataTypes Type { get; set; }

    public string? Value { get; set; }

    public long? AccessGroupId { get; set; } //access group id

    public enum DataTypes
    {
        Text = 0,

        Int = 1,

        Bool = 2,

        SecureData = 3,

        AuthCredential = 4
    }
}
