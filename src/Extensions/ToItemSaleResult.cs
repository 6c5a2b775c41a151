/*
 * Wraps an item-sale reply in an ItemSaleResult, keeping the raw text and, when at least five
 * fields exist, the numbers in fields 3 and 4.
 */
using System;
using GreekEcrs.CitizenIII.Models;
namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToItemSaleResult
    {
        public static ItemSaleResult toItemSaleResult(this string response)
        {
            ItemSaleResult result = new ItemSaleResult();
            string[] parameters = response.Split('/');
            result.ResponseCode = response;
            if(parameters.Length >= 5)
            {
                // The order number comes from field 4 and the item line from field 3; int.Parse
                // throws on text that is not an integer.
                result.OrderNumber = int.Parse(parameters[4]);
                result.ItemLineId = int.Parse(parameters[3]);
            }
            return result;
        }
    }
}
