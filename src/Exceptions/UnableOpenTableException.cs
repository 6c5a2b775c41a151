/*
 * Exception type that adds no fields, so its only data is the message and inner exception kept by
 * System.Exception.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class UnableOpenTableException : Exception
    {
        public UnableOpenTableException()
        {
        }

        public UnableOpenTableException(string message) : base(message)
        {
        }

        public UnableOpenTableException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected serialization constructor that delegates entirely to System.Exception.
        /// </summary>
        protected UnableOpenTableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
