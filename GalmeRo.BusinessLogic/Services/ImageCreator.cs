/*
 * Turns raw, headerless pixel buffers into PNG bytes, and stacks base64-encoded images vertically
 * into one PNG. ConvertToPng hands the buffer to ConvertByteArrayToImage. That method infers the
 * pixel format from BitsPerPixel, unpacks 1-bit data through ExpandBits, fills the background
 * white and optionally rescales. ConcatenateImages is ConcatenateBytes with its PNG result
 * base64-encoded.
 */
using System.Runtime.CompilerServices;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;

namespace GalmeRo.BusinessLogic.Services;

public class ImageCreator : IImageCreator
{
    /// <summary>
    /// The image is PNG-encoded into a memory stream, and ToArray copies the stream's contents out,
    /// so the result stays valid after the stream is disposed.
    /// </summary>
    public byte[] ConvertToPng(ReadOnlySpan<byte> bytes, int width, int height, double scale = 1)
    {
        var image = ConvertByteArrayToImage(bytes, width, height, scale);
        using var stream = new MemoryStream();
        image.Save(stream, new SixLabors.ImageSharp.Formats.Png.PngEncoder());
        return stream.ToArray();
    }

    private static Image ConvertByteArrayToImage(ReadOnlySpan<byte> bytes, int width, int height, double scale)
    {

        var bitsPerPixel = BitsPerPixel(bytes, width, height);

        // The format follows the exact bits-per-pixel value: a 2x2 buffer of 12 bytes gives 24 and
        // loads as Rgb24, while 13 bytes gives 26 and throws.
        SixLabors.ImageSharp.Image image = bitsPerPixel switch
        {
            1 => SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.A8>(ExpandBits(bytes, width * height), width, height),
            8 => SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.L8>(bytes, width, height),
            16 => SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.Bgr565>(bytes, width, height),
            24 => SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.Rgb24>(bytes, width, height),
            32 => SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.Bgra32>(bytes, width, height),
            64 => SixLabors.ImageSharp.Image.LoadPixelData<SixLabors.ImageSharp.PixelFormats.Rgba64>(bytes, width, height),
            _ => throw new InvalidOperationException("Unknown pixel format " + bitsPerPixel),
        };
        
        image.Mutate(context =>
        {
            // White replaces transparent areas before any resize.
            context.BackgroundColor(SixLabors.ImageSharp.Color.White);
        });

        if (scale == 1)
            return image;

        image.Mutate(context =>
        {
            // The size is scaled as floats and rounded: 100x50 at scale 1.5 becomes 150x75, and at
            // 0.333 it becomes 33x17 from 33.3 by 16.65.
            var originalSize = context.GetCurrentSize();
            var scaled = originalSize * (float)scale;
            context.Resize(SixLabors.ImageSharp.Size.Round(scaled));
        });

        return image;
    }

    /// <summary>
    /// Unpacks one bit per pixel, most significant bit first, into 255 for a set bit and 0 for a
    /// clear one; pixel 10 reads bit 5 of byte 1. Rows carry no padding, so bits run straight
    /// across row ends.
    /// </summary>
    private static byte[] ExpandBits(ReadOnlySpan<byte> bytes, int count)
    {
        var result = new byte[count];
        for (var i = 0; i < count; i++)
            result[i] = (byte)(((bytes[i >> 3] >> (7 - (i & 7))) & 1) * 255);
        return result;
    }

    public string ConcatenateImages(IReadOnlyList<Base64Image> imageBase64List)
    {
        return Convert.ToBase64String(ConcatenateBytes(imageBase64List));
    }

    public byte[] ConcatenateBytes(IReadOnlyList<Base64Image> imageBase64List)
    {
        // The canvas is as wide as the widest entry and as tall as all declared heights together,
        // and an empty list makes Max throw. Images go at x = 0 one below another, so heights 30
        // and 20 place the second at y = 30, and narrower images leave the rest of their band
        // transparent.
        var maxWidth = imageBase64List.Max(p => p.Width);
        var allHeight = imageBase64List.Sum(p => p.Height);

        using var resultImage = new Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(maxWidth, allHeight);
        var currentHeight = 0;

        foreach (var image in imageBase64List)
        {
            using var img = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(Convert.FromBase64String(image.Base64));
            resultImage.Mutate(context => context.DrawImage(img, new SixLabors.ImageSharp.Point(0, currentHeight), 1));
            currentHeight += img.Height;
        }

        using var ms = new MemoryStream();
        resultImage.Save(ms, new SixLabors.ImageSharp.Formats.Png.PngEncoder());

        return ms.ToArray();
    }

    /// <summary>
    /// Returns bits per pixel: byte length times 8 divided by pixel count. A
    /// 2x2 buffer of 16 bytes gives 16*8/4 = 32. Integer division truncates, and a zero width or
    /// height throws.
    /// </summary>
    public static int BitsPerPixel(ReadOnlySpan<byte> bytes, int width, int height) => bytes.Length * 8 / (width * height);
}
