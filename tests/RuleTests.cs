/*
 * Checks, apart from the window, the rules that the jobs rest on. Hand-built packets are fed to
 * ConnectionsWatcher to test proxy filtering, and the rest covers the name-ordered application
 * list, traffic formatting and the password hash shared by the options and password dialogs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using AppTrafficMonitor;
using AppTraffMonLite;
using IpHlpApidotnet;
using PacketDotNet;
using SharpPcap;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests
{
    /// <summary>
    /// Builds an Ethernet frame around an IPv4 and TCP packet with a zero-filled payload of the
    /// given size and all-zero MAC addresses. UpdateCalculatedValues fills in the IP header's
    /// computed fields before the frame is turned into bytes.
    /// </summary>
    static RawCapture Packet(string source, ushort sourcePort, IPEndPoint destination, int payload)
    {
        TcpPacket tcp = new TcpPacket(sourcePort, (ushort)destination.Port);
        tcp.PayloadData = new byte[payload];
        IPv4Packet ip = new IPv4Packet(IPAddress.Parse(source), destination.Address);
        ip.PayloadPacket = tcp;
        ip.UpdateCalculatedValues();
        EthernetPacket frame = new EthernetPacket(new PhysicalAddress(new byte[6]), new PhysicalAddress(new byte[6]), EthernetType.IPv4);
        frame.PayloadPacket = ip;
        return new RawCapture(LinkLayers.Ethernet, new PosixTimeval(), frame.Bytes);
    }

    [Fact]
    public void WithProxyOnlyPacketsFromTheListedProxiesCountForTheEndpointsOwner()
    {
        // The listener's loopback socket is owned by this process, so the stub's connection table
        // maps the local endpoint to the test process.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        IPEndPoint local = (IPEndPoint)listener.LocalEndpoint;
        ConnectionsWatcher watcher = new ConnectionsWatcher();
        watcher.UseProxy = true;
        watcher.ProxiesList.AddRange(new[] { "127.0.0.2", "127.0.0.3:8080" });
        RawCapture fromProxy = Packet("127.0.0.2", 80, local, 100);
        RawCapture fromProxyPort = Packet("127.0.0.3", 8080, local, 50);
        watcher.Count(fromProxy);
        watcher.Count(fromProxyPort);
        watcher.Count(Packet("127.0.0.3", 8081, local, 1000));
        // Calling the refresh by hand attributes the counted packets. The listener is stopped only
        // afterwards, so its socket is still in the connection table when this runs.
        watcher.Timer_Elapsed(null, null);
        listener.Stop();
        AppTCPUDPConnection app = watcher.MonitoredApplications[File.ReadAllText("/proc/self/comm").Trim()];
        // Useful traffic is the payload of the two accepted packets, 100 + 50 = 150. Real traffic
        // is their full frame lengths.
        Assert.Equal(150, app.DownloadedUseful);
        Assert.Equal(fromProxy.PacketLength + fromProxyPort.PacketLength, app.DownloadedReal);
    }

    /// <summary>
    /// The first two names are appended in order and raise ItemAdded. "Apt" sorts ahead of both, so
    /// it raises ItemInserted at 0 and leaves apt, curl, wget. Lookup by "apt" finds "Apt", and an
    /// unknown name gives null.
    /// </summary>
    [Fact]
    public void ApplicationsStayInNameOrderAndTellTheirPositions()
    {
        MonitoredApplications apps = new MonitoredApplications();
        List<string> events = new List<string>();
        apps.ItemAdded += (sender, item) => events.Add("added " + item.ProcessName);
        apps.ItemInserted += (sender, item, position) => events.Add("inserted " + item.ProcessName + " at " + position);
        foreach (string name in new[] { "curl", "wget", "Apt" })
            apps.Add(new AppTCPUDPConnection(name));
        Assert.Equal(new[] { "added curl", "added wget", "inserted Apt at 0" }, events);
        Assert.Equal("curl", apps[1].ProcessName);
        Assert.Same(apps[0], apps["apt"]);
        Assert.Null(apps["ftp"]);
    }

    [Fact]
    public void TrafficIsWrittenInTheLargestUnitUpToGigabytes()
    {
        // 512 stays in bytes, and 1536 becomes 1.5 KB, with "/s" added when the second argument is
        // true. 2048 GiB stays in GB, as no larger unit is used. The two-number form writes useful
        // and real traffic as "useful / real".
        Assert.Equal("512 B", Utils.TrafficToStr(512, false));
        Assert.Equal("1.5 KB/s", Utils.TrafficToStr(1536, true));
        Assert.Equal("2048 GB", Utils.TrafficToStr(2048.0 * (1 << 30), false));
        Assert.Equal("1 MB / 2 MB", Utils.TrafficToStr(1 << 20, 2 << 20));
    }

    /// <summary>
    /// The first OK stores the hash of "secret". The second OK, with an empty box, keeps it, since
    /// the hash still matches afterwards. PasswordDialog hashes its own text box, and the check is
    /// case-sensitive.
    /// </summary>
    [Fact]
    public void ANewPasswordSetsTheHashThatThePasswordDialogChecks()
    {
        using (OptionsDialog options = new OptionsDialog())
        using (PasswordDialog password = new PasswordDialog())
        {
            JobTests.Field<TextBox>(options, "txtPassword").Text = "secret";
            JobTests.Call(options, "btnOK_Click", null, EventArgs.Empty);
            JobTests.Field<TextBox>(options, "txtPassword").Text = "";
            JobTests.Call(options, "btnOK_Click", null, EventArgs.Empty);
            JobTests.Field<TextBox>(password, "txtPassword").Text = "secret";
            Assert.Equal(password.PasswordHash, AppSettings.Default.PasswordHash);
            JobTests.Field<TextBox>(password, "txtPassword").Text = "Secret";
            Assert.NotEqual(password.PasswordHash, AppSettings.Default.PasswordHash);
        }
    }
}
