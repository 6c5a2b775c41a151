/*
 * Exception type whose constructors forward a message, an inner exception or serialized data
 * straight to System.Exception, adding no state of its own.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class AbnormalErrocodeException : Exception
    {
        public AbnormalErrocodeException()
        {
        }

        public AbnormalErrocodeException(string message) : base(message)
        {
        }

        public AbnormalErrocodeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; being protected, it can be reached from
        /// subclasses or through serialization.
        /// </summary>
        protected AbnormalErrocodeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
