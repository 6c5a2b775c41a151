/*
 * Exception type with the usual four constructors, each passing its arguments unchanged to
 * System.Exception; it declares no fields or behaviour of its own.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class AbnormalCheckSumException : Exception
    {
        public AbnormalCheckSumException()
        {
        }

        public AbnormalCheckSumException(string message) : base(message)
        {
        }

        public AbnormalCheckSumException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected constructor that rebuilds the exception from SerializationInfo during .NET
        /// serialization.
        /// </summary>
        protected AbnormalCheckSumException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
