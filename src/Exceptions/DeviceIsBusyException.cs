/*
 * Exception type that adds nothing to System.Exception, so its information is limited to the
 * message and inner exception given to its constructors.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{

    public class DeviceIsBusyException : Exception
    {
        public DeviceIsBusyException()
        {
        }

        public DeviceIsBusyException(string message) : base(message)
        {
        }

        public DeviceIsBusyException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor; it only restores the base Exception data.
        /// </summary>
        protected DeviceIsBusyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
