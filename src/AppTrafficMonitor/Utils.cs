/*
 * Formats byte counts and speeds with binary units of 1,024.
 */
namespace AppTrafficMonitor
{
    public static class Utils
    {
        private static readonly string[] units = { "B", "KB", "MB", "GB" };

        public static string TrafficToStr(double Traffic, bool IsSpeed)
        {
            int unit = 0;
            // For example, 1536 becomes "1.5 KB". Units stop at GB, so 2 TB shows as "2048 GB".
            while (Traffic >= 1024 && unit < units.Length - 1)
            {
                Traffic /= 1024;
                unit++;
            }
            return Traffic.ToString("0.##") + " " + units[unit] + (IsSpeed ? "/s" : "");
        }

        public static string TrafficToStr(double Useful, double Real)
        {
            return TrafficToStr(Useful, false) + " / " + TrafficToStr(Real, false);
        }
    }
}
