// Stand-in for PublicLib, an assembly of the point-of-sale program that uses GreekEcrs.
// It holds only the members that GreekEcrs calls.
namespace PublicLib
{
    public static class ShardMethods
    {
        /// <summary>
        /// The goods name as it is printed: trimmed of surrounding white space.
        /// </summary>
        public static string FormatNazov(string nazov)
        {
            return nazov.Trim();
        }
    }
}
