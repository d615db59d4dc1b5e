using Emgu.CV;
using Emgu.CV.Structure;
using GalmeRo.Common.Enums;
using GalmeRo.IDP.Core.SerializationTypes;
using GalmeRo.IDP.Core.SerializationTypes.Table;
using System.Drawing;
using TesseractOCR;
using TesseractOCR.Evvivio;

namespace GalmeRo.IDP.Helpers;

public interface IIdpElementsRecognizer
{
    /// <summary>
    /// Recognizes every word on raw image bytes using the given languages.
    /// </summary>
    List<IdpTextElement> GetWordTextElements(byte[] imageData, List<LanguageOptions> languages);

    /// <summary>
    /// Распознание текстовых элементов на картинке согласно template
    /// </summary>
    /// <param name="picture">Объект, скормленный TesseractOCR</param>
    /// <param name="template">Шаблон распознаваемого документа</param>
    /// <param name="languages">Языки, которые поддерживает документ</param>
    List<IdpTextElement> GetTextElementsByTemplate(TesseractOCR.Evvivio.Image picture, IdpTemplateStructure template, List<LanguageOptions> languages);

    /// <summary>
    /// Распознание таблиц на картинке согласно template
    /// </summary>
    /// <param name="picture">Объект, скормленный TesseractOCR</param>
    /// <param name="templateStructure">Шаблон распознаваемого документа</param>
    /// <param name="languages">Языки, которые поддерживает документ</param>
    List<IdpTableElement> GetTableElements(TesseractOCR.Evvivio.Image picture, IdpTemplateStructure templateStructure, List<LanguageOptions> languages);

    /// <summary>
    /// Возвращает информацию о геометрии таблицы, распознанной на образе. Если таблица не найдена, возвращает null
    /// </summary>
    IdpTableLayout GetTableLayout(Image<Bgr, byte> cvImage, IdpTablePropsElement tableElement);

    /// <summary>
    /// Returns actual regions keyed by string, shifted from the template by the anchor deltas.
    /// </summary>
    Dictionary<string, Rect> ComputeActualRegionsByAnchorDeltas(
        Page page,
        IdpTemplateStructure template,
        List<CanvasElement> elementList);
    /// <summary>
    /// Finds how far each template anchor moved on the scanned page, keyed by string, so template
    /// regions can be shifted.
    /// </summary>
    Dictionary<string, Point> GetSemanticElementsAnchorDeltas(
        IdpTemplateStructure template,
        List<IdpTextElement> recognizedWords);
}
