/*
 * Business-logic exception for migration failures, which can only be created with a message.
 */
namespace GalmeRo.Common.Exceptions;

public class MigrationException : BusinessLogicException
{
    public MigrationException(string message) : base(message)
    {
    }
}
