/*
 * Per-application download totals: payload bytes, on-wire bytes, last measured speed, and the
 * price per megabyte used to derive its costs.
 */
namespace AppTrafficMonitor
{
    public class AppTCPUDPConnection
    {
        public string ProcessName;
        public long DownloadedUseful;
        public long DownloadedReal;
        public double DownloadingRealSpeed;
        internal double PricePerMegabyte;
        internal long LastDownloadedReal;

        public AppTCPUDPConnection(string ProcessName)
        {
            this.ProcessName = ProcessName;
        }

        public string DownloadingSpeed
        {
            get { return Utils.TrafficToStr(this.DownloadingRealSpeed, true); }
        }

        public double DownloadedCosts
        {
            // Real bytes divided by 1,048,576 give megabytes; for example 2,097,152 bytes at price
            // 0.5 cost 1.0.
            get { return this.DownloadedReal / 1048576.0 * this.PricePerMegabyte; }
        }
    }
}
