/*
 * Selects which figure the display shows; AppSettings stores it as an int.
 */
namespace IpHlpApidotnet
{
    public enum ShowInfo
    {
        Traffic,
        Costs,
        Speed
    }
}
