/*
 * Exception signalling that no runner license was found. It has the standard empty, message,
 * inner-exception and protected serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions
{
    [Serializable]
    public class RunnerLicenseNotFoundException : Exception
    {
        #region Constructors

        public RunnerLicenseNotFoundException()
        {
        }

        public RunnerLicenseNotFoundException(string message) : base(message)
        {
        }

        public RunnerLicenseNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        protected RunnerLicenseNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
