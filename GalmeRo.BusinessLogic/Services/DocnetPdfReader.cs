/*
 * Renders PDF bytes to PNG images through the Docnet library, and the injected image creator does
 * all of the PNG encoding. GetPages and GetPageImages render each page separately with a 2.0 page
 * dimension setting, and GetPageImages also returns the Base64 text and size of each page.
 * GetImage renders with 1.0 and stacks all pages top to bottom into a single PNG. Each call opens
 * and disposes its own document and page readers. The calls share only the DocLib instance, which
 * Dispose releases.
 */
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;

namespace GalmeRo.BusinessLogic.Services;

public sealed class DocnetPdfReader : IPdfReader, IDisposable
{
    private readonly IImageCreator _imageCreator;

    private IDocLib DocNet { get; }

    public DocnetPdfReader(IImageCreator imageCreator)
    {
        _imageCreator = imageCreator;
        DocNet = DocLib.Instance;
    }

    /// <summary>
    /// Returns one PNG per page in page order, and a document with no pages gives an empty list.
    /// </summary>
    public List<byte[]> GetPages(byte[] fileBytes)
    {
        using var reader = DocNet.GetDocReader(fileBytes, new PageDimensions(2.0));

        var numPages = reader.GetPageCount();

        var images = new List<byte[]>();

        for (var offset = 0; offset < numPages; offset++)
        {
            using var pageReader = reader.GetPageReader(offset);

            var rawImage = pageReader.GetImage();
            var width = pageReader.GetPageWidth();
            var height = pageReader.GetPageHeight();

            var image = _imageCreator.ConvertToPng(rawImage, width, height);

            images.Add(image);
        }

        return images;
    }

    /// <summary>
    /// Width and Height are the same values passed to ConvertToPng for that page.
    /// </summary>
    public List<Base64Image> GetPageImages(byte[] fileBytes)
    {
        using var reader = DocNet.GetDocReader(fileBytes, new PageDimensions(2.0));

        var numPages = reader.GetPageCount();

        var images = new List<Base64Image>();

        for (var offset = 0; offset < numPages; offset++)
        {
            using var pageReader = reader.GetPageReader(offset);

            var rawImage = pageReader.GetImage();
            var width = pageReader.GetPageWidth();
            var height = pageReader.GetPageHeight();

            var image = _imageCreator.ConvertToPng(rawImage, width, height);
            var base64Image = Convert.ToBase64String(image);

            images.Add(new Base64Image
            {
                Base64 = base64Image,
                Width = width,
                Height = height
            });
        }

        return images;
    }

    /// <summary>
    /// The canvas is as wide as the widest page and as tall as all the pages together. Example:
    /// pages of 100x50 and 80x30 give a 100x80 canvas of 32,000 bytes. The second page copies 320
    /// bytes per row while position advances by 400, so the last 80 bytes of each of its rows stay
    /// zero.
    /// </summary>
    public byte[] GetImage(byte[] fileBytes)
    {
        using var reader = DocNet.GetDocReader(fileBytes, new PageDimensions(1.0));

        var numPages = reader.GetPageCount();

        var images = new List<byte[]>();
        var pageSizes = new List<(int Width, int Height)>();

        var width = 0;
        var height = 0;

        for (var offset = 0; offset < numPages; offset++)
        {
            using var pageReader = reader.GetPageReader(offset);

            // Each page's rows are copied into the canvas and padded out to the canvas width, so
            // pages of differing widths keep their layout.
            width = Math.Max(width, pageReader.GetPageWidth());
            height += pageReader.GetPageHeight();
            pageSizes.Add((pageReader.GetPageWidth(), pageReader.GetPageHeight()));

            images.Add(pageReader.GetImage());
        }

        // A zero-page document reaches ConvertToPng with width 0, height 0 and an empty buffer.
        // Page buffers are BGRA, four bytes per pixel.
        var rawImages = new byte[width * height * 4];
        var position = 0;
        for (var i = 0; i < images.Count; i++)
        {
            var rowBytes = pageSizes[i].Width * 4;
            for (var row = 0; row < pageSizes[i].Height; row++)
            {
                Buffer.BlockCopy(images[i], row * rowBytes, rawImages, position, rowBytes);
                // Advancing by the canvas stride rather than by rowBytes makes every page row
                // start at the beginning of a canvas row.
                position += width * 4;
            }
        }

        return _imageCreator.ConvertToPng(rawImages, width, height);
    }

    /// <summary>
    /// Releases the DocLib.Instance that was taken in the constructor.
    /// </summary>
    public void Dispose()
    {
        DocNet.Dispose();
    }
}
