/*
 * Describes a discount or mark-up and sends it as "4/type/VAT code/description/extended
 * description/amount/allocations A to E". The Type and Description setters change other
 * properties, so the order of assignment affects the result.
 */
using System;
using System.Globalization;

namespace GreekEcrs.CitizenIII.Models
{
    public class DiscountMarkUp
    {
        private DiscountMarkUpType type;

        public int VatCode { get; set; }

        /// <summary>
        /// Either subtotal type forces VatCode to 1. A VatCode assigned after Type overrides this,
        /// while one assigned before is replaced.
        /// </summary>
        public DiscountMarkUpType Type
        {
            get => type;
            set
            {
                type = value;
                if (type == DiscountMarkUpType.DiscountInSubTotal || type == DiscountMarkUpType.MarkUpInSubTotal)
                    VatCode = 1;
            }
        }

        private string description;

        public decimal Amount { get; set; }

        public string ExtededDescription { get; set; } = "";

        public decimal AllocationAmountA { get; set; }

        public decimal AllocationAmountB { get; set; }

        public decimal AllocationAmountC { get; set; }

        public decimal AllocationAmountD { get; set; }

        public decimal AllocationAmountE { get; set; }

        /// <summary>
        /// Above 35 characters, the first 35 stay here and up to the next 35 move to
        /// ExtededDescription. For example, 50 characters split into 35 and 15, and anything past
        /// 70 is dropped. Shorter text leaves ExtededDescription as it was.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                description = value;
                if (description.Length > 35)
                {
                    description = value.Substring(0, 35);
                    ExtededDescription = value.Substring(35, Math.Min(35, value.Length - 35));
                }
            }
        }

        /// <summary>
        /// Amounts use invariant F2, so 1234.5 is sent as "1234.50".
        /// </summary>
        public override string ToString()
        {
            return
                $"4/{(int) Type}/{VatCode}/{Description}/{ExtededDescription}/{Amount.ToString("F2", CultureInfo.InvariantCulture)}/{AllocationAmountA.ToString("F2", CultureInfo.InvariantCulture)}/{AllocationAmountB.ToString("F2", CultureInfo.InvariantCulture)}/{AllocationAmountC.ToString("F2", CultureInfo.InvariantCulture)}/{AllocationAmountD.ToString("F2", CultureInfo.InvariantCulture)}/{AllocationAmountE.ToString("F2", CultureInfo.InvariantCulture)}";
        }
    }
}
