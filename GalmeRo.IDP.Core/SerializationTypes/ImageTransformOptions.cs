using System.ComponentModel.DataAnnotations;

namespace GalmeRo.IDP.Core.SerializationTypes;

/// <summary>
/// Инструменты обработки изображения.
/// </summary>
public enum ImageTransformOptions
{
    /// <summary>
    /// Не применять обработку.
    /// </summary>
    [Display(Name = "ImageTransformOptions_NoTransform")]
    NoTransform,
    
    /// <summary>
    /// Обработка в градации серого.
    /// </summary>
    [Display(Name = "ImageTransformOptions_Grayscale")]
    Grayscale,
    
    /// <summary>
    /// Обработка бинаризации.
    /// </summary>
    [Display(Name = "ImageTransformOptions_Binarize")]
    Binarize,
    
    /// <summary>
    /// Выпрямление изображения.
    /// </summary>
    [Display(Name = nameof(Deskew))]
    Deskew,
    
    /// <summary>
    /// Эквализация гистограммы.
    /// </summary>
    [Display(Name = nameof(EqualizeHistogram))]
    EqualizeHistogram,
}
