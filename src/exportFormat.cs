/*
 * Defines two enum values, zero and one, which are usable only inside this assembly.
 */
namespace AGInterfaces
{
    internal enum exportFormat
    {
        SHP,
        GJSON,
    }
}
