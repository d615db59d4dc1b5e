using System.Collections.Generic;

namespace GalmeRo.IDP.Core.SerializationTypes.Table;

/// <summary>
/// A recognized table: its region on the page and its cells.
/// </summary>
public class IdpTableElement
{
    public IdpTableElement(string name, int x, int y, int width, int height)
    {
        Name = name;
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    public string Name { get; set; }

    public int X { get; set; }

    public int Y { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public List<IdpTableCellElement> Cells { get; set; } = new();
}
