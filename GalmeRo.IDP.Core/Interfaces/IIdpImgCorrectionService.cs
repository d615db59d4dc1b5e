using GalmeRo.IDP.Core.Exceptions;
using GalmeRo.IDP.Core.Models.Parameters;

namespace GalmeRo.IDP.Core.Interfaces;
/// <summary>
/// Correction steps applied to encoded image bytes before recognition.
/// </summary>
public interface IIdpImgCorrectionService
{
    /// <summary>
    /// Эквализация гистограммы (используется для повышения контрастности монохромных изображений).
    /// </summary>
    /// <param name="img">Исходный массив байтов.</param>
    /// <param name="parameters">Параметры сервиса.</param>
    /// <returns>Массив байтов.</returns>
    /// <exception cref="ImageCorrectionException"></exception>
    byte[] EqualizeHistogram(byte[] img, EqualizeHistParam? parameters = default);
}
