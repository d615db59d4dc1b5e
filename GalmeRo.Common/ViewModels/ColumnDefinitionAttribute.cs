/*
 * Property attribute that holds the layout defaults for one list column. Because it implements
 * IColumnDefinition, it can be passed as the layout source to ColumnDefinitionModel.CreateDefault.
 */
using System;

namespace GalmeRo.Common.ViewModels;

/// <summary>
/// Describe list (JSON Object) column definition
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ColumnDefinitionAttribute : Attribute, IColumnDefinition
{
    public const int DefaultMinWidth = 100;
    public const int DateColumnMinWidth = 135;

    public int Width { get; set; }
    public bool Frozen { get; set; }
    public ColumnResponsivePriority Responsive { get; set; }
    public string Formatter { get; set; }
    public string TitleFormatter { get; set; }
    /// <summary>
    /// Reports WidthGrow only when no fixed Width is set. Width 95 gives null, and Width 0 gives
    /// the grow factor, 1 by default.
    /// </summary>
    int? IColumnDefinition.WidthGrow => Width == 0 ? WidthGrow : null;
    public string Sorter { get; set; } = "string";
    public bool Visible { get; set; } = true;
    public bool HeaderSort { get; set; } = true;
    /// <summary>
    /// The default minimum is 100. DateColumnMinWidth (135) is a separate constant and is not
    /// applied here.
    /// </summary>
    public int MinWidth { get; set; } = DefaultMinWidth;
    public int WidthGrow { get; set; } = 1;
    public int WidthShrink { get; set; } = 1;
}
