using System.Collections.Generic;

namespace GalmeRo.IDP.Core.SerializationTypes.Table;

/// <summary>
/// A table of the template: its columns, its rows (RowHeights, or rows of RowHeight) and the
/// padding taken off each side of a cell.
/// </summary>
public class IdpTablePropsElement : CanvasElement
{
    public List<IdpTableColumnPropsElement> Columns { get; set; } = new();

    public int RowHeight { get; set; }

    public List<int> RowHeights { get; set; }

    public int Padding { get; set; }
}
