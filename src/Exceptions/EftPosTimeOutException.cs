/*
 * Exception type carrying no data beyond System.Exception's message and inner exception, with the
 * usual public and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class EftPosTimeOutException : Exception
    {
        public EftPosTimeOutException()
        {
        }

        public EftPosTimeOutException(string message) : base(message)
        {
        }

        public EftPosTimeOutException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores the base exception state from serialized data.
        /// </summary>
        protected EftPosTimeOutException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
