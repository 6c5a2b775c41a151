/*
 * Parses a table-transfer reply into pairs of order numbers, each with its table index. Only a
 * reply whose field 0 is "00" and that has at least five fields is parsed; otherwise the result
 * comes back without this method setting NumbersContainer. Field 3 is skipped.
 */
using System;
using System.Collections.Generic;
using GreekEcrs.CitizenIII.Models;

namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToTransferTableResult
    {
        public static TransferTableResult toTransferTableResult(this string response)
       {
            TransferTableResult result = new TransferTableResult();
            string[] data = response.Split('/');
            if(data.Length >= 5 && data[0] == "00")
            {
                result.NumbersContainer = new List<KeyValuePair<OrderNumbers, OrderNumbers>>();
                for (int i = 4; i < data.Length; i++)
                {
                    // Each field from 4 on has the form "order-table|order-table". For example,
                    // "A1-3|B7-5" gives (A1, 3) paired with (B7, 5). A missing '|' or table index
                    // throws.
                    string[] str = data[i].Split('|');
                    string[] first = str[0].Split('-');
                    string[] second = str[1].Split('-');
                    OrderNumbers firstOrderNumber = new OrderNumbers
                    {
                        OrderNumber = first[0],
                        TableIndex = int.Parse(first[1])
                    };
                    OrderNumbers secondOrderNumber= new OrderNumbers
                    {
                        OrderNumber = second[0],
                        TableIndex = int.Parse(second[1])
                    };
                    result.NumbersContainer.Add(new KeyValuePair<OrderNumbers, OrderNumbers>(firstOrderNumber, secondOrderNumber));

                }
            }
            return result;
        }
    }
}
