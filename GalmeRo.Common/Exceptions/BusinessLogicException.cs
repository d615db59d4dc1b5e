/*
 * Base exception for business-rule violations. MigrationException derives from it, so a catch for
 * this type also handles migration failures.
 */
using System;

namespace GalmeRo.Common.Exceptions
{
    public class BusinessLogicException : Exception
    {
        public BusinessLogicException() : base() { }
        public BusinessLogicException(string message) : base(message) { }
        public BusinessLogicException(string message, Exception innerException) : base(message, innerException) { }
    }
}
