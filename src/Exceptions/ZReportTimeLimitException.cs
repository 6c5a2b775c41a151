/*
 * Exception type that keeps only the message and inner exception stored by System.Exception,
 * offering the usual four constructors.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class ZReportTimeLimitException : Exception
    {
        public ZReportTimeLimitException()
        {
        }

        public ZReportTimeLimitException(string message) : base(message)
        {
        }

        public ZReportTimeLimitException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor; it restores the base exception fields only.
        /// </summary>
        protected ZReportTimeLimitException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
