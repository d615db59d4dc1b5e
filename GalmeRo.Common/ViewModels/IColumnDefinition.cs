namespace GalmeRo.Common.ViewModels;

/// <summary>
/// Higher values are hidden earlier as the table narrows; Never keeps a column visible at every
/// width.
/// </summary>
public enum ColumnResponsivePriority
{
    /// <summary>
    /// Column that is always visible
    /// </summary>
    Never = 0,
    Default = 1,
    HiddenSecond = 2,
    /// <summary>
    /// Column that becomes hidden when the table becomes really small
    /// </summary>
    HiddenFirst = 3,
}

/// <summary>
/// Per-column table settings: sorting, sizing, freezing and responsive hiding.
/// </summary>
public interface IColumnDefinition
{
    public string? Sorter { get; set; }

    public bool Visible { get; set; }

    public bool HeaderSort { get; set; }

    public int Width { get; set; }

    public int MinWidth { get; set; }

    public bool Frozen { get; set; }

    public ColumnResponsivePriority Responsive { get; set; }
    /// <summary>
    /// Read-only, unlike the other sizes, so it is derived by the implementation rather than set by
    /// users.
    /// </summary>
    int? WidthGrow { get; }

    string? Formatter { get; set; }

    string? TitleFormatter { get; set; }
}
