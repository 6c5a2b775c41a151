/*
 * Describes one EFT POS management command, and ToString renders it as an "E/sub-command/EftPos
 * id/..." line chosen by CommandType. Programming a terminal first checks the settings it needs
 * and throws InvalidCastException naming the first one missing. The other commands send the id and
 * a few fields, with the rest left empty. Property defaults supply a sale-enabled transaction set
 * and preset ID-digit, usage and custom-data options.
 */
using GreekEcrs.CitizenIII.Models;
using System;

namespace GreekEcrs.CitizenIII.Models
{
    public class EftPosSet
    {
        public EftPosCommandType CommandType { get; set; }

        public int EftPosId { get; set; }

        public EftPosType? EftPosType { get; set; }

        /// <summary>
        /// A new instance starts with Sale set. ToSetString renders this set inside the program
        /// command.
        /// </summary>
        public ActiveTransactions ActiveTransactions { get; set; } = new ActiveTransactions { Sale = true };

        public bool? UnlockTransaction { get; set; }

        /// <summary>
        /// Defaults to true, which SetEftPosForPol1155 sends as "1".
        /// </summary>
        public bool? PrintInfoInInternalPrinter { get; set; } = true;

        public bool? OnlyCreateSessionKey { get; set; }


        public int? TcpPort { get; set; }

        public int? TimeOut { get; set; }

        public ProtocalVariant? ProtocalVariant { get; set; }

        public string IpAddress { get; set; } = string.Empty;

        public int? EftPosAcqId { get; set; }

        public string Description { get; set; } = string.Empty;

        public string PosTid { get; set; } = string.Empty;

        public DigitsEcrId? EftPos11DigitsEcrId { get; set; } = DigitsEcrId.One0Digits;

        public UsageType? UsageType { get; set; } = Models.UsageType.POL1098;

        public CustomData? CustomData { get; set; } = Models.CustomData.SendAlwaysM0;

        public override string ToString()
        {
            // A CommandType with no case falls through to the empty string at the end.
            switch (CommandType)
            {
                case EftPosCommandType.ReadEftPosSetting:
                    return $"E/0/{EftPosId}///////////////////";

                // The checks run in a fixed order, which decides the reported field: terminal
                // type, then protocol variant. For MiddleWareEftPos, the acquirer id and a
                // non-empty PosTid come next. ECR id digits and usage type are checked last.
                case EftPosCommandType.ProgramEftPos:
                    if (!EftPosType.HasValue)
                        throw new InvalidCastException("EftPosType is not set!");

                    if (!ProtocalVariant.HasValue)
                        throw new InvalidCastException("ProtocalVariant is not set!");


                    if (EftPosType == Models.EftPosType.MiddleWareEftPos)
                        if (!EftPosAcqId.HasValue)
                            throw new InvalidCastException("EftPosAcqId is not set!");

                    if (EftPosType == Models.EftPosType.MiddleWareEftPos && string.IsNullOrEmpty(PosTid))
                        throw new InvalidCastException("PosTid is not set!");

                    if (!EftPos11DigitsEcrId.HasValue)
                        throw new InvalidCastException("EftPos11DigitsEcrId is not set!");

                    if (!UsageType.HasValue)
                        throw new InvalidCastException("UsageType is not set!");

                    // A null TcpPort, TimeOut or EftPosAcqId becomes an empty field. Six fixed "0"
                    // fields sit between the protocol variant and the acquirer id, and enums go as
                    // integers.
                    return $"E/1/{EftPosId}/" +
                           $"{(int) EftPosType.Value}/" +
                           $"{TcpPort}/" +
                           $"{TimeOut}/" +
                           $"{IpAddress}/" +
                           $"{Description}/" +
                           $"{(int) ProtocalVariant.Value}/" +
                           "0/" +
                           "0/" +
                           "0/" +
                           "0/" +
                           "0/" +
                           "0/" +
                           $"{EftPosAcqId}/" +
                           $"{(string.IsNullOrEmpty(PosTid) ? "" : PosTid)}/" +
                           $"{ActiveTransactions.ToSetString()}/" +
                           $"{(int) EftPos11DigitsEcrId.Value}/" +
                           $"{(int) UsageType.Value}/" +
                           $"{(int) CustomData.Value}";

                case EftPosCommandType.CheckEftPosConnection:
                    return $"E/2/{EftPosId}///////////////////";

                case EftPosCommandType.LockUnlockCancelEftPosTransaction:
                    // UnlockTransaction true sends "1", false sends "0", and null leaves the field
                    // empty.
                    return $"E/3/{EftPosId}/{(UnlockTransaction.HasValue ? (UnlockTransaction.Value ? "1" : "0") : "")}//////////////////";

                case EftPosCommandType.DeleteEftPos:
                    return $"E/4/{EftPosId}///////////////////";

                // Only OnlyCreateSessionKey is checked here. The two flags, PosTid and the usage
                // type fill fixed positions among empty fields.
                case EftPosCommandType.SetEftPosForPol1155:
                    if (!OnlyCreateSessionKey.HasValue)
                        throw new InvalidCastException("OnlyCreateSessionKey is not set!");

                    return $"E/5/{EftPosId}/{(OnlyCreateSessionKey.Value ? "1" : "0")}/{(PrintInfoInInternalPrinter.Value ? "1" : "0")}////////////{PosTid}///{(int) UsageType.Value}//";

                case EftPosCommandType.ResendAll:
                    return $"E/6/{EftPosId}///////////////////";


            }

            return "";
        }
    }
}
