/*
 * Exception type with the standard constructor set; the message and inner exception are stored by
 * System.Exception, and the type adds no extra properties.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class EftPosPaymentInProgressException : Exception
    {
        public EftPosPaymentInProgressException()
        {
        }

        public EftPosPaymentInProgressException(string message) : base(message)
        {
        }

        public EftPosPaymentInProgressException(string message, Exception innerException) : base(message, innerException)
        {
        }       

        /// <summary>
        /// Used by .NET serialization to rebuild an instance from SerializationInfo and
        /// StreamingContext.
        /// </summary>
        protected EftPosPaymentInProgressException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
