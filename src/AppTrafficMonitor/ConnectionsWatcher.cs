/*
 * Captures TCP packets on each local device that has an IP address and sums their bytes per
 * destination endpoint, then maps those sums to applications on every timer tick. Capture threads
 * write the `received` table under its own lock. Each tick reads the connection table, takes a
 * snapshot of `received` and clears it, adds the bytes to each application by local endpoint, and
 * recomputes speeds. The tick is serialized by a lock on `Timer`. Callers construct the watcher,
 * set its options, call Start, and later call CloseDevices, which stops the timer before releasing
 * the devices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Timers;
using IpHlpApidotnet;
using log4net;
using PacketDotNet;
using SharpPcap;
using SharpPcap.LibPcap;

namespace AppTrafficMonitor
{
    public class ConnectionsWatcher
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConnectionsWatcher));

        /// <summary>
        /// One entry per process name, created on demand during Refresh; entries are never removed
        /// here.
        /// </summary>
        public readonly MonitoredApplications MonitoredApplications = new MonitoredApplications();
        /// <summary>
        /// Matched against a packet's source, either as a bare address or as "address:port";
        /// consulted only when UseProxy is set.
        /// </summary>
        public readonly List<string> ProxiesList = new List<string>();
        public readonly System.Timers.Timer Timer = new System.Timers.Timer();
        public bool ShowOnlyCurrentUserProcesses;
        public double DownloadPricePerMegabyte;
        public bool UseProxy;
        public bool IsDumpToFile;

        /// <summary>
        /// Holds only devices that reported at least one IP address when the watcher was
        /// constructed.
        /// </summary>
        private readonly List<LibPcapLiveDevice> devices = new List<LibPcapLiveDevice>();
        // bytes (useful, real) that arrived at each local endpoint since the last tick
        private readonly Dictionary<IPEndPoint, long[]> received = new Dictionary<IPEndPoint, long[]>();
        /// <summary>
        /// Local endpoint to application, as read by the latest Refresh.
        /// </summary>
        private Dictionary<IPEndPoint, AppTCPUDPConnection> endpoints = new Dictionary<IPEndPoint, AppTCPUDPConnection>();
        /// <summary>
        /// Map from the previous Refresh. Bytes counted during the last interval for a connection
        /// that closed before this tick are still found here.
        /// </summary>
        private Dictionary<IPEndPoint, AppTCPUDPConnection> previousEndpoints = new Dictionary<IPEndPoint, AppTCPUDPConnection>();
        /// <summary>
        /// Measures the real time between ticks, which divides the byte delta when speed is
        /// computed.
        /// </summary>
        private readonly Stopwatch sinceTick = new Stopwatch();

        public ConnectionsWatcher()
        {
            try
            {
                // If listing the devices fails, the list stays empty; Start then captures nothing,
                // but the timer still ticks.
                foreach (LibPcapLiveDevice device in LibPcapLiveDeviceList.New())
                {
                    foreach (PcapAddress address in device.Addresses)
                    {
                        if (address.Addr != null && address.Addr.ipAddress != null)
                        {
                            this.devices.Add(device);
                            // Stops after the first usable address, so a device with several
                            // addresses is added once.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Cannot list the capture devices", ex);
            }
            this.Timer.Elapsed += new ElapsedEventHandler(this.Timer_Elapsed);
        }

        public int ProcessesListRefreshInterval
        {
            // Timer.Interval is a double in milliseconds; the cast truncates any fraction.
            get { return (int)this.Timer.Interval; }
            set { this.Timer.Interval = value; }
        }

        public void Refresh(Protocol protocol)
        {
            // A fresh map replaces the old one. If two connections share a local endpoint, the
            // later one wins.
            Dictionary<IPEndPoint, AppTCPUDPConnection> map = new Dictionary<IPEndPoint, AppTCPUDPConnection>();
            foreach (TCPUDPConnection conn in TCPUDPConnections.Read(protocol))
            {
                if (this.ShowOnlyCurrentUserProcesses && !conn.IsCurrentUser)
                    continue;
                // The lookup by process name ignores case, so "Chrome" and "chrome" share one
                // entry.
                AppTCPUDPConnection app = this.MonitoredApplications[conn.ProcessName];
                if (app == null)
                {
                    app = new AppTCPUDPConnection(conn.ProcessName);
                    this.MonitoredApplications.Add(app);
                }
                map[conn.Local] = app;
            }
            this.previousEndpoints = this.endpoints;
            this.endpoints = map;
        }

        public void Start()
        {
            foreach (LibPcapLiveDevice device in this.devices)
            {
                try
                {
                    // A device that fails to open is logged and skipped; the remaining devices
                    // still start.
                    device.OnPacketArrival += new PacketArrivalEventHandler(this.Device_OnPacketArrival);
                    // libpcap's default 2 MB ring loses packets of a fast download
                    device.Open(new DeviceConfiguration { BufferSize = 32 * 1024 * 1024 });
                    device.StartCapture();
                }
                catch (Exception ex)
                {
                    log.Error("Cannot capture on " + device.Name, ex);
                }
            }
            // The stopwatch starts together with the timer, so the first tick measures its
            // interval from here.
            this.sinceTick.Start();
            this.Timer.Start();
        }

        public void CloseDevices()
        {
            this.Timer.Stop();
            foreach (LibPcapLiveDevice device in this.devices)
            {
                try
                {
                    device.Close();
                }
                catch (Exception ex)
                {
                    log.Error("Cannot close " + device.Name, ex);
                }
            }
        }

        /// <summary>
        /// Runs on the capture thread. A failure while parsing one packet is logged, and only that
        /// packet is skipped.
        /// </summary>
        private void Device_OnPacketArrival(object sender, PacketCapture e)
        {
            try
            {
                this.Count(e.GetPacket());
            }
            catch (Exception ex)
            {
                log.Error("Cannot read a packet", ex);
            }
        }

        internal void Count(RawCapture raw)
        {
            // Packets that are not TCP, UDP included, are not counted.
            TcpPacket tcp = raw.GetPacket().Extract<TcpPacket>();
            if (tcp == null)
                return;
            IPPacket ip = (IPPacket)tcp.ParentPacket;
            if (this.UseProxy && !this.ProxiesList.Contains(ip.SourceAddress.ToString()) && !this.ProxiesList.Contains(ip.SourceAddress + ":" + tcp.SourcePort))
                return;
            // Keyed by destination, so only packets sent to a local endpoint found in one of the
            // maps are credited at the tick.
            IPEndPoint destination = new IPEndPoint(ip.DestinationAddress, tcp.DestinationPort);
            lock (this.received)
            {
                long[] counts;
                if (!this.received.TryGetValue(destination, out counts))
                    this.received[destination] = counts = new long[2];
                // DataOffset counts 32-bit words. A 1,480-byte IP payload with DataOffset 5 gives
                // 1,480 - 20 = 1,460 useful bytes, while the real count takes the whole captured
                // frame.
                counts[0] += ip.PayloadLength - tcp.DataOffset * 4;
                counts[1] += raw.PacketLength;
            }
        }

        internal void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers can raise Elapsed again while a previous call is still running; this
            // lock makes those calls run one at a time.
            lock (this.Timer)
            {
                try
                {
                    // Refreshing first lets bytes for connections opened since the last tick find
                    // their application.
                    this.Refresh(Protocol.TCP);
                    Dictionary<IPEndPoint, long[]> counted;
                    lock (this.received)
                    {
                        // Copying and clearing inside the lock keeps capture threads blocked only
                        // briefly; bytes arriving afterwards count toward the next tick.
                        counted = new Dictionary<IPEndPoint, long[]>(this.received);
                        this.received.Clear();
                    }
                    foreach (KeyValuePair<IPEndPoint, long[]> pair in counted)
                    {
                        AppTCPUDPConnection app;
                        // Bytes for an endpoint that is in neither map are dropped.
                        if (this.endpoints.TryGetValue(pair.Key, out app) || this.previousEndpoints.TryGetValue(pair.Key, out app))
                        {
                            app.DownloadedUseful += pair.Value[0];
                            app.DownloadedReal += pair.Value[1];
                        }
                    }
                    double seconds = this.sinceTick.Elapsed.TotalSeconds;
                    this.sinceTick.Restart();
                    for (int i = 0; i < this.MonitoredApplications.Count; i++)
                    {
                        AppTCPUDPConnection app = this.MonitoredApplications[i];
                        // For example, 3,145,728 new bytes over 1.5 seconds give 2,097,152 bytes
                        // per second.
                        double speed = (app.DownloadedReal - app.LastDownloadedReal) / seconds;
                        // A change is reported while traffic flows, once more when the speed falls
                        // back to zero, and whenever the price setting differs so that costs
                        // redisplay.
                        bool changed = speed != 0 || app.DownloadingRealSpeed != 0 || app.PricePerMegabyte != this.DownloadPricePerMegabyte;
                        app.LastDownloadedReal = app.DownloadedReal;
                        app.DownloadingRealSpeed = speed;
                        app.PricePerMegabyte = this.DownloadPricePerMegabyte;
                        if (changed)
                            this.MonitoredApplications.OnItemChanged(app);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Cannot refresh the applications", ex);
                }
            }
        }
    }
}
