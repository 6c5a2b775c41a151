/*
 * Fills an OpenTableStatus from fields 3 to 5 of a '/'-separated reply; a reply with fewer than
 * six fields returns an object with default values.
 */
using GreekEcrs.CitizenIII.Models;
using System;
using System.Globalization;

namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToOpenTableStatus
    {
        public static OpenTableStatus toOpenTableStatus(this string str)
        {
            OpenTableStatus response = new OpenTableStatus();
            string[] status = str.Split('/');
            if(status.Length >= 6)
            {
                // "0" means closed and any other value means open. The count and total throw on
                // bad numbers.
                response.IsClosed = status[3] == "0" ? true : false;
                response.OrdersCount = int.Parse(status[4]);
                response.TotalAmount = decimal.Parse(status[5], CultureInfo.InvariantCulture);
            }
            return response;
        }
    }
}
