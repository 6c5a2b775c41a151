/*
 * Exception type with no members of its own, only constructors that pass their arguments to
 * System.Exception unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class NotTransferFlashMemoryException: Exception
    {
        public NotTransferFlashMemoryException()
        {
        }

        public NotTransferFlashMemoryException(string message) : base(message)
        {
        }

        public NotTransferFlashMemoryException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Used by .NET serialization; it restores the base exception's message and inner
        /// exception.
        /// </summary>
        protected NotTransferFlashMemoryException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
