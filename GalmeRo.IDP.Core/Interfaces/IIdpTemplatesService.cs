using GalmeRo.IDP.Core.SerializationTypes.Table;
using GalmeRo.IDP.Core.SerializationTypes;
using System.Threading.Tasks;
using System.Collections.Generic;
using GalmeRo.Common.Enums;
using GalmeRo.IDP.Core.ViewModels;

namespace GalmeRo.IDP.Core.Interfaces;

public interface IIdpTemplatesService
{
    /// <summary>
    /// Рассчитывает координаты всех слов на изображении
    /// </summary>
    /// <param name="imageData">Изображение в байтах</param>
    /// <param name="languages">Языки для распознавания текста</param>
    /// <param name="imageProcessingOptions">Параметры обработки изображений</param>
    /// <returns>Список слов с их координатами и текстом</returns>
    /// <exception cref="TemplateEditorException"></exception>
    List<IdpTextElement> GetWordPositions(
        byte[] imageData, 
        List<LanguageOptions> languages, 
        ImageProcessingOptions imageProcessingOptions
        );
        
    /// <summary>
    /// Рассчитывает границы таблицы
    /// </summary>
    /// <param name="imageData">Изображение в байтах</param>
    /// <param name="tableProps">Определяет признак заголовка и параметры расчета</param>
    /// <returns>Координаты столбцов таблицы</returns>
    /// <exception cref="TemplateEditorException"></exception>
    IdpTableLayout RecognizeTableLayout(byte[] imageData, IdpTablePropsElement tableProps);

    /// <summary>
    /// Тестирует шаблон на загруженном изображении
    /// </summary>
    /// <param name="templateStructure">Описание шаблона в виде модели</param>
    /// <param name="languages">Языки распознавания текста</param>
    /// <param name="imageProcessingOptions">Параметры обработки изображения</param>
    /// <param name="testedImage">Изображение в байтах</param>
    /// <returns>Результат теста в виде текстовой модели</returns>
    /// <exception cref="TemplateEditorException"></exception>
    IdpTemplateResult TestTemplate(
        IdpTemplateStructure templateStructure,
        List<LanguageOptions> languages, 
        ImageProcessingOptions imageProcessingOptions,
        byte[] testedImage
        );

    /// <summary>
    /// fileExt tells whether the bytes are a PDF or an image before the template is applied.
    /// </summary>
    Task<IdpTemplateResult> ApplyTemplate(long templateId, string fileExt, byte[] recognizedImageData);

    /// <summary>
    /// Returns the page image as a string, unlike the byte-array variant below; pageNumber counts
    /// from one.
    /// </summary>
    string GetImageFromPdf(byte[] imageData, int? pageNumber = default);
    /// <summary>
    /// Same page extraction as above but as raw bytes.
    /// </summary>
    byte[] GetImageBytesFromPdf(byte[] imageData, int? pageNumber = default);

    /// <summary>
    /// Shows the effect of the processing options on a test image without running full recognition.
    /// </summary>
    IdpPreviewImageResponse PreviewImageProcessing(
        IdpTemplateStructure templateStructure,
        ImageProcessingOptions processingOptions,
        byte[] testedImage
        );
}
