/*
 * Checks that a Tesseract Rect has positive width and height, with one rule for each dimension.
 */
using TesseractOCR;

namespace GalmeRo.IDP.Validators
{
    /// <summary>
    /// Validator for <see cref="Rect"/> object
    /// </summary>
    public class RectValidator : BaseValidator<Rect>
    {
        public RectValidator()
        {
            // Rules run in the order added, so with allErrors false a 0x0 rect reports only this
            // width error.
            AddRule(rect => rect.Width > 0, "The width of the recognized area must be greater than zero");
            AddRule(rect => rect.Height > 0, "The height of the recognized area must be greater than zero");
        }
    }
}
