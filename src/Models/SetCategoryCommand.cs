/*
 * Builds the 'K' command that defines a product category from its number, its name cut to 25
 * characters, and an optional VAT-rate lock that is sent empty when unset.
 */
using System;
using System.Linq;

namespace GreekEcrs.CitizenIII.Models
{
    public class SetCategoryCommand
    {
        /// <summary>
        /// 产品别的编号
        /// </summary>
        public int CategoryNumber { get; set; }

        /// <summary>
        /// 产品别的名称
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 锁定该产品别于当前税率
        /// </summary>
        public int? LockVatRate { get; set; }

        public override string ToString()
        {
            // A null CategoryName throws here. With number 3, name "Drinks" and no lock, the
            // result is "K/3/Drinks/".
            return $"K/{CategoryNumber}/{CategoryName.Substring(0, Math.Min(CategoryName.Length, 25))}/" +
                $"{(LockVatRate.HasValue ? LockVatRate.Value.ToString() : "")}";
        }
    }
}
