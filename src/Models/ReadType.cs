/*
 * Table read mode: 0 starts reading, 1 reads the next lines.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum ReadType
    {
        StartReadATable=0,
        ReadNextLinesOfTable=1
    }
}
