using GalmeRo.Common.Exceptions;

namespace GalmeRo.BusinessLogic.Exceptions;

/// <summary>
/// Raised when stored encrypted data cannot be decrypted.
/// </summary>
public class DecryptionException : BusinessLogicException
{
    public DecryptionException(string message) : base(message)
    {
    }
}
