/*
 * Carries an image as a Base64 string alongside its width and height.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models;

public class Base64Image
{
    public string? Base64 { get; set; }

    public int Width { get; set; }
    public int Height { get; set; }
}
