/*
 * Declares conversion of raw bytes to PNG at a given width, height and scale, and concatenation of
 * Base64 images into either a string or bytes.
 */
using System;
using System.Collections.Generic;

using GalmeRo.BusinessLogic.Abstractions.Models;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IImageCreator
    {
        /// <summary>
        /// Scale defaults to 1; bytes is a ReadOnlySpan, so callers can pass a slice of a larger
        /// buffer.
        /// </summary>
        byte[] ConvertToPng(ReadOnlySpan<byte> bytes, int width, int height, double scale = 1);

        /// <summary>
        /// Concatenates Base64-encoded images.
        /// </summary>
        /// <param name="imageBase64List">Base64-encoded images.</param>
        /// <returns>Concatenated image.</returns>
        string ConcatenateImages(IReadOnlyList<Base64Image> imageBase64List);

        /// <summary>
        /// Takes the same input as ConcatenateImages but returns raw bytes instead of a string.
        /// </summary>
        byte[] ConcatenateBytes(IReadOnlyList<Base64Image> imageBase64List);
    }
}
