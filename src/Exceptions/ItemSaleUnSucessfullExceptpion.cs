/*
 * Exception type whose four constructors forward directly to System.Exception; callers tell it
 * apart only by its type.
 */
using System;
using System.Runtime.Serialization;

namespace GreekEcrs.CitizenIII.Exceptions
{
    public class ItemSaleUnSucessfullExceptpion : Exception
    {
        public ItemSaleUnSucessfullExceptpion()
        {
        }

        public ItemSaleUnSucessfullExceptpion(string message) : base(message)
        {
        }

        public ItemSaleUnSucessfullExceptpion(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor; restores only the base Exception data from
        /// SerializationInfo.
        /// </summary>
        protected ItemSaleUnSucessfullExceptpion(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
