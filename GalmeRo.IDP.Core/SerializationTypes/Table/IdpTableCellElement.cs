namespace GalmeRo.IDP.Core.SerializationTypes.Table;

/// <summary>
/// A recognized table cell: its row and column index, its place on the page and its text.
/// </summary>
public class IdpTableCellElement
{
    public IdpTableCellElement(int row, int column, int x, int y, int width, int height, string text, float confidence)
    {
        Row = row;
        Column = column;
        X = x;
        Y = y;
        Width = width;
        Height = height;
        Text = text;
        Confidence = confidence;
    }

    public int Row { get; set; }

    public int Column { get; set; }

    public int X { get; set; }

    public int Y { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public string Text { get; set; }

    public float Confidence { get; set; }
}
