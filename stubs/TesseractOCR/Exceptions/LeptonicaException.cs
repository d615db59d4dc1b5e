// Part of the TesseractOCR replacement (the TesseractOCR package, not served here): raised when a
// Leptonica image operation fails.

namespace TesseractOCR.Exceptions;

public class LeptonicaException : Exception
{
    public LeptonicaException(string message) : base(message)
    {
    }
}
