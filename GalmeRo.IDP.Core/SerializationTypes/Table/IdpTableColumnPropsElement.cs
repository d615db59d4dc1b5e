namespace GalmeRo.IDP.Core.SerializationTypes.Table;

/// <summary>
/// A column of a template table.
/// </summary>
public class IdpTableColumnPropsElement
{
    public IdpTableColumnPropsElement(string name, int width)
    {
        Name = name;
        Width = width;
    }

    public string Name { get; set; }

    public int Width { get; set; }
}
