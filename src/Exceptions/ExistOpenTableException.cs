/*
 * Exception type built on System.Exception with four forwarding constructors and no members of its
 * own.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class ExistOpenTableException: Exception
    {
        public ExistOpenTableException()
        {
        }

        public ExistOpenTableException(string message) : base(message)
        {
        }

        public ExistOpenTableException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor; nothing beyond the base Exception fields is restored.
        /// </summary>
        protected ExistOpenTableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
