/*
 * Decodes a '/'-separated device-parameters reply into SetParameters. Field 3 is a string of
 * single-digit flags read by position, fields 4 to 25 are required values, and fields 26 to 28 are
 * optional flags that keep their defaults when absent. Integer codes are cast straight to enums,
 * so an unknown code gives an undefined enum value and not an error.
 */
using System;
using System.Globalization;
using GreekEcrs.CitizenIII.Models;


namespace GreekEcrs.CitizenIII.Extensions
{
    public static class ToSetParameters
    {
        public static SetParameters ToSetParameter(this string parameters)
        {
            SetParameters result = new SetParameters();
            string[] parameter = parameters.Split('/');

            // Each flag is one character; Convert.ToInt32 followed by ToBoolean makes any non-zero
            // digit true. For example, "10100000000" sets PrintDepartmentsOnXReport and
            // PrintCategoriesOnZReport and clears the rest. The string needs at least 11
            // characters, or Substring throws.
            result.PrintDepartmentsOnXReport = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(0, 1)));
            result.PrintDepartmentsOnZReport = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(1, 1)));
            result.PrintCategoriesOnZReport = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(2, 1)));
            result.PrintTotalQuantityOnReceiptEnd = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(3, 1)));
            result.PrintVatAnalysisOnReceiptEnd = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(4, 1)));
            result.DrawerOpen = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(5, 1)));
            result.BuzzerOnDrawerOpen = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(6, 1)));
            result.PrintFullDateTime = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(7, 1)));
            result.EnableCutter = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(8, 1)));
            result.EnableFullCut = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(9, 1)));
            result.GetDMAmountPerVatCategory = Convert.ToBoolean(Convert.ToInt32(parameter[3].Substring(10, 1)));

            // Fields 4 to 25 are read without length checks, so a shorter reply throws
            // IndexOutOfRangeException.
            result.EcrIdIn_the_Store = Convert.ToInt32(parameter[4]);
            // The description, like the clerk description in field 22, is kept untrimmed.
            result.EcrDescription = parameter[5];
            // The limits are written with '.' decimals whatever the machine's culture.
            result.MaxUnitPrice = Convert.ToDecimal(parameter[6], CultureInfo.InvariantCulture);
            result.MaxSaleQuantity = Convert.ToDecimal(parameter[7], CultureInfo.InvariantCulture);
            result.MaxTotalAmount = Convert.ToDecimal(parameter[8], CultureInfo.InvariantCulture);
            result.MaxDailySaleAmount = Convert.ToDecimal(parameter[9], CultureInfo.InvariantCulture);
            result.ActiveClerks = Convert.ToInt32(parameter[10]);
            result.PrintClerkMachine = (PrintClerkMachineOptions)(Convert.ToInt32(parameter[11]));
            // The TIN is kept as text, so its leading zeros are preserved.
            result.OwnerTin = parameter[12];
            result.OpenDrawer = (DrawerOpenOptions)(Convert.ToInt32(parameter[13]));
            result.IntensityOfPrinter = Convert.ToInt32(parameter[14]);
            result.SerialPort1Type = Convert.ToInt32(parameter[15]);
            result.SerialPort2Type = Convert.ToInt32(parameter[16]);
            result.BaudRateSP1 = Convert.ToInt32(parameter[17]);
            result.BaudRateSP2 = Convert.ToInt32(parameter[18]);
            result.ProtocalLines = Convert.ToInt32(parameter[19]);
            result.ProtocolTimeOut = Convert.ToInt32(parameter[20]);
            result.CurrentClerkIndex = Convert.ToInt32(parameter[21]);
            result.ClerkDescription = parameter[22];
            result.CompanyType = Convert.ToInt32(parameter[23]);
            result.RestartDeviceZNubmer = Convert.ToInt32(parameter[24]);
            // The cast maps 0 to Disable through 5 to OtherFees; any other code is kept as an
            // unnamed value.
            result.FeeCategory = (FeeCategory)(Convert.ToInt32(parameter[25]));
            // Each optional field is read only if the reply reaches it, so shorter replies still
            // parse.
            if(parameter.Length > 26)
            {
                result.CancelOpenTokensAndProceedZ = Convert.ToBoolean(Convert.ToInt32(parameter[26]));
            }
            if(parameter.Length > 27)
            {
                result.PrintCloseTableInvoice = Convert.ToBoolean(Convert.ToInt32(parameter[27]));
            }
            if (parameter.Length > 28)
            {
                result.PrintTemporaryTableReceiptsForRestaurant = Convert.ToBoolean(Convert.ToInt32(parameter[28]));
            }
            return result;
        }
    }
}
