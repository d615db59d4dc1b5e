// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): a rectangle in
// image pixels, from its top-left corner (X1, Y1).

namespace TesseractOCR;

public readonly struct Rect
{
    public Rect(int x, int y, int width, int height)
    {
        X1 = x;
        Y1 = y;
        Width = width;
        Height = height;
    }

    public int X1 { get; }

    public int Y1 { get; }

    public int Width { get; }

    public int Height { get; }
}
