/*
 * Turns a '/'-separated EFT/POS payment reply into a PaymentResult. Field 3 holds the balance
 * still to pay and field 4 the status; from field 5 on there is either an error text or one
 * '|'-separated detail record per field. A reply with fewer than five fields returns an object
 * with default values.
 */
using GreekEcrs.CitizenIII.Models;
using System;
using System.Globalization;

namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToEftPosPaymentResult
    {
        public static PaymentResult toEftPosPaymentResult(this string result)
        {
            PaymentResult paymentResult = new PaymentResult();
            string[] tmp = result.Split('/');
            if (tmp.Length >= 5)
            {
                // NumberStyles.None accepts digits only, so a sign, decimal point or spaces make
                // TryParse fail and leave the balance at 0.
                decimal.TryParse(tmp[3], NumberStyles.None, CultureInfo.InvariantCulture, out decimal balance);
                paymentResult.BalanceToPay = balance;
                // Accepts a member name or a number, case-sensitively; unknown text throws.
                // PaymentFinished shares value 0 with NoInfo, so a finished payment follows the
                // NoInfo path.
                paymentResult.PaymentStatus = (LastPaymentStatus)Enum.Parse(typeof(LastPaymentStatus), tmp[4], false);
            }
            if (tmp.Length >= 6)
            {
                if (paymentResult.PaymentStatus == LastPaymentStatus.ErrorBeforeSendtoEftPos)
                {
                    paymentResult.ErrorDescription = tmp[5];
                }
                else if (paymentResult.PaymentStatus == LastPaymentStatus.NoInfo && paymentResult.BalanceToPay == 0)
                {
                    for (int i = 5; i < tmp.Length; i++)
                    {
                        // Each record needs 18 '|' subfields: a missing one throws
                        // IndexOutOfRangeException, and a bad number throws FormatException. For
                        // example, "a/b/c/0/0/1|..." gives balance 0, status NoInfo and one detail
                        // whose Index is 1.
                        string[] detailsArr = tmp[i].Split('|');
                        var detail = new EftPosPaymentDetails
                        {
                            Index = int.Parse(detailsArr[0]),
                            CommandSentinEftPos = detailsArr[1],
                            ErrorcodeFromEftPos = detailsArr[2],
                            EftPosIndex = int.Parse(detailsArr[3]),
                            Amount = decimal.Parse(detailsArr[4], CultureInfo.InvariantCulture),
                            CardType = detailsArr[5],
                            CardpanMasked = detailsArr[6],
                            TerminalId = detailsArr[7],
                            BatchNum = detailsArr[8],
                            Stan = detailsArr[9],
                            Authcode = detailsArr[10],
                            RRN = detailsArr[11],
                            TransDatetime = detailsArr[12],
                            TxnType = detailsArr[13],
                            BankId = detailsArr[14],
                            TxnEcrStatus = detailsArr[15],
                            TipAmount = decimal.Parse(detailsArr[16], CultureInfo.InvariantCulture),
                            ErrorDescription = detailsArr[17]
                        };
                        paymentResult.EftPosPaymentDetails.Add(detail);
                    }
                }
            }
            return paymentResult;
        }
    }
}
