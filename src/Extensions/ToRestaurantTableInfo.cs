/*
 * Builds a RestaurantTable from fields 3 to 6 of a '/'-separated reply, trimming the description
 * and comments; null or empty input returns null.
 */
using GreekEcrs.CitizenIII.Models;
using System;

namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToRestaurantTableInfo
    {
        public static RestaurantTable toRestaurantTableInfo(this string str)
        {
            if (string.IsNullOrEmpty(str)) return null;
            var tmp = str.Split('/');
            return new RestaurantTable
            {
                TableIndex = int.Parse(tmp[3]),
                IsActive = tmp[4] == "1",
                Description = tmp[5].Trim(),
                Comments = tmp[6].Trim()
            };
        }
    }
}
