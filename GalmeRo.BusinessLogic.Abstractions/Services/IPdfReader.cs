/*
 * Declares disposable reads over raw PDF bytes that return pages, Base64 page images or a single
 * image.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IPdfReader : IDisposable
{
    List<byte[]> GetPages(byte[] fileBytes);

    List<Base64Image> GetPageImages(byte[] fileBytes);

    byte[] GetImage(byte[] fileBytes);
}
