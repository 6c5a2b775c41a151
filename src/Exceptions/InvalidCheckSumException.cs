/*
 * Exception type that declares no state; each constructor hands its message, inner exception or
 * serialized data to System.Exception.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class InvalidCheckSumException : Exception
    {
        public InvalidCheckSumException()
        {
        }

        public InvalidCheckSumException(string message) : base(message)
        {
        }

        public InvalidCheckSumException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected constructor for rebuilding the exception through .NET serialization.
        /// </summary>
        protected InvalidCheckSumException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
