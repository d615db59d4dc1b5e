namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// An area drawn on the template canvas, in pixels of the template document.
/// </summary>
public class CanvasElement
{
    public string Id { get; set; }

    public string Name { get; set; }

    public int X { get; set; }

    public int Y { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }
}
