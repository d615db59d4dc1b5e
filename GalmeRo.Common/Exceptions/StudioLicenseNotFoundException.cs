/*
 * Exception signalling that no studio license was found. It has the standard empty, message,
 * inner-exception and protected serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace GalmeRo.Common.Exceptions
{
    [Serializable]
    public class StudioLicenseNotFoundException : Exception
    {
        #region Constructors

        public StudioLicenseNotFoundException()
        {
        }

        public StudioLicenseNotFoundException(string message) : base(message)
        {
        }

        public StudioLicenseNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        protected StudioLicenseNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
