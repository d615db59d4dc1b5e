using GalmeRo.IDP.Core.Exceptions;
using GalmeRo.IDP.Core.Models.Parameters;

namespace GalmeRo.IDP.Core.Interfaces;
/// <summary>
/// Transform steps on encoded image bytes; each call takes bytes and returns new bytes, so steps
/// can be chained in any order.
/// </summary>
public interface IIdpImgTransformService
{
    /// <summary>
    /// Преобразование в градации серого.
    /// </summary>
    /// <param name="img">Исходный массив байтов.</param>
    /// <param name="parameters">Параметры сервиса.</param>
    /// <returns>Массив байтов.</returns>
    /// <exception cref="ImageTransformException"></exception>
    byte[] ConvertRGBToGray(byte[] img, GrayscalingParam? parameters = default);

    /// <summary>
    /// Бинаризация изображением.
    /// </summary>
    /// <param name="img">Исходный массив байтов.</param>
    /// <param name="parameters">Параметры сервиса.</param>
    /// <returns>Массив байтов.</returns>
    /// <exception cref="ImageTransformException"></exception>
    byte[] Binarize(byte[] img, BinarizationParam? parameters = default);

    /// <summary>
    /// Выпрямление изображений.
    /// </summary>
    /// <param name="img">Массив байтов.</param>
    /// <param name="parameters">Параметры сервиса.</param>
    /// <returns>Массив байтов.</returns>
    byte[] Deskew(byte[] img, DeskewParam? parameters = default);
}
