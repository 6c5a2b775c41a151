/*
 * Exception type that only forwards constructor arguments to System.Exception, so a handler can
 * tell it apart by type alone and not by any extra data.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class EftPosPaymentUnsucessfullException: Exception
    {
        public EftPosPaymentUnsucessfullException()
        {
        }

        public EftPosPaymentUnsucessfullException(string message) : base(message)
        {
        }

        public EftPosPaymentUnsucessfullException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Protected deserialization constructor; it restores only what System.Exception stored.
        /// </summary>
        protected EftPosPaymentUnsucessfullException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
