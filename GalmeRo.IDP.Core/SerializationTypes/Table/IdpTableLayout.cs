using System.Collections.Generic;
using System.Drawing;

namespace GalmeRo.IDP.Core.SerializationTypes.Table;

/// <summary>
/// The geometry of a table on the page: its region, its cells, its row heights and columns.
/// </summary>
public class IdpTableLayout
{
    public IdpTableLayout(Rectangle tableRegion, List<Rectangle> cellRegionsList, List<int> rowHeights, List<IdpTableColumnPropsElement> columns)
    {
        TableRegion = tableRegion;
        CellRegionsList = cellRegionsList;
        RowHeights = rowHeights;
        Columns = columns;
    }

    public Rectangle TableRegion { get; set; }

    public List<Rectangle> CellRegionsList { get; set; }

    public List<int> RowHeights { get; set; }

    public List<IdpTableColumnPropsElement> Columns { get; set; }
}
