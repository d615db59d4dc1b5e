/*
 * BusinessLogicException subtype that takes only a message.
 */
namespace GalmeRo.Common.Exceptions.DataExceptions;

public class GetSecureDataException : BusinessLogicException
{
    public GetSecureDataException(string message) : base(message)
    {
    }
}
