/*
 * Exception type with the standard constructors, each forwarding to System.Exception; no
 * properties or state are added.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class WrongTableStateException : Exception
    {
        public WrongTableStateException()
        {
        }

        public WrongTableStateException(string message) : base(message)
        {
        }

        public WrongTableStateException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from SerializationInfo; protected, so subclasses or serialization
        /// reach it.
        /// </summary>
        protected WrongTableStateException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
