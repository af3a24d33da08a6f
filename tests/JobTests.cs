/*
 * Drives the main window the way a user would, one job per test, and reads the results from its
 * private controls. Field and Call reach those private members through reflection, and Pump keeps
 * the message loop running while the test waits. Each test starts from settings that the
 * constructor resets and saves. Some tests then load a fresh AppSettings from storage, to check
 * what a job saved rather than what it only holds in memory.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AppTrafficMonitor;
using AppTraffMonLite;
using IpHlpApidotnet;
using Xunit;

// One test a job of the program, through the main window as Program.Main opens it.
public class JobTests
{
    /// <summary>
    /// Looks up a non-public instance field on the object's runtime type and casts its value to T.
    /// A private field declared on a base class is not found this way, and a wrong name gives a
    /// NullReferenceException.
    /// </summary>
    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Invokes a non-public instance method through reflection, so an exception thrown inside it
    /// arrives wrapped in a TargetInvocationException.
    /// </summary>
    public static void Call(object owner, string name, params object[] args)
    {
        owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
    }

    /// <summary>
    /// Runs Application.DoEvents about every 20 ms until the time is up, so window messages and
    /// WinForms timers on this thread are handled while the test waits. For example, Pump(2500)
    /// gives roughly 125 rounds.
    /// </summary>
    static void Pump(int milliseconds)
    {
        for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); DateTime.Now < end; Thread.Sleep(20))
            Application.DoEvents();
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from the same settings.
    /// Because they are saved, a freshly loaded AppSettings also sees them. CoordX and CoordY of -1
    /// go with the bottom-right placement that the first test expects.
    /// </summary>
    public JobTests()
    {
        AppSettings.Default.CoordX = AppSettings.Default.CoordY = -1;
        AppSettings.Default.ShowInfo = ShowInfo.Traffic;
        AppSettings.Default.MonitoredApplicationsList.Clear();
        AppSettings.Default.ProcessesListRefreshInterval = 200;
        AppSettings.Default.Save();
    }

    [Fact]
    public void StartOpensTopMostWindowAtBottomRightWithTrayMenu()
    {
        using (AppTrafficInfoWindow window = new AppTrafficInfoWindow())
        {
            Rectangle area = Screen.GetWorkingArea(window);
            // The expected point uses the working area's width and height as its right and bottom
            // edges, so this holds only while the working area starts at 0,0.
            Assert.Equal(new Point(area.Width - window.Width, area.Height - window.Height), window.Location);
            Assert.True(window.TopMost);
            Assert.Equal(FormBorderStyle.None, window.FormBorderStyle);
            Assert.Equal(0.8, window.Opacity);
            // Nothing has been counted yet, so the total is zero bytes.
            Assert.Equal("Total traffic: 0 B", Field<Label>(window, "lblTotal").Text);
            NotifyIcon icon = Field<NotifyIcon>(window, "notifyIcon");
            Assert.True(icon.Visible);
            // The empty text is the separator between About... and Exit.
            Assert.Equal(new[] { "Details...", "Options...", "About...", "", "Exit" }, icon.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(item => item.Text));
        }
    }

    [Fact]
    public void WatchCountsALocalDownloadForItsApplication()
    {
        // The stub attributes each socket to the name in its owner's comm file, so both ends of
        // this loopback connection count for the test process under this name.
        string me = File.ReadAllText("/proc/self/comm").Trim();
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using (TcpClient client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port))
        using (TcpClient server = listener.AcceptTcpClient())
        using (AppTrafficInfoWindow window = new AppTrafficInfoWindow())
        {
            window.Show();
            // One MiB goes from the accepting end to the client, so it counts as downloaded
            // traffic.
            server.GetStream().Write(new byte[1 << 20], 0, 1 << 20);
            byte[] buffer = new byte[1 << 20];
            // A single Read may return fewer bytes than asked for, so the loop keeps reading until
            // all 1048576 bytes have arrived.
            for (int read = 0; read < buffer.Length; )
                read += client.GetStream().Read(buffer, read, buffer.Length - read);
            // Gives the watcher's capture and refresh time to attribute the packets before its
            // counters are read.
            Pump(2500);
            ConnectionsWatcher watcher = Field<ConnectionsWatcher>(window, "conns");
            watcher.CloseDevices();
            AppTCPUDPConnection app = watcher.MonitoredApplications[me];
            // Useful traffic must be at least the 1048576 bytes sent and at most 1048576 * 11 / 10
            // = 1153433. DownloadedReal must exceed it, because it also counts the bytes beyond
            // the payload.
            Assert.InRange(app.DownloadedUseful, 1 << 20, (1 << 20) * 11 / 10);
            Assert.True(app.DownloadedReal > app.DownloadedUseful);
            DetailsWindow details = Field<DetailsWindow>(window, "details");
            Assert.Equal(Utils.TrafficToStr(app.DownloadedUseful, app.DownloadedReal), details.ListView.Items[details.FindItemByName(me)].SubItems[1].Text);
        }
        listener.Stop();
    }

    /// <summary>
    /// AddItemApp is given "Curl", while the details row and the saved list use "curl", so names
    /// are matched and stored in lower case. Checking a row puts the application in the window and
    /// saves the settings at once. Unchecking takes it out of the window but leaves it in the
    /// in-memory list.
    /// </summary>
    [Fact]
    public void DetailsChecksAnApplicationIntoTheWindowAndKeepsIt()
    {
        using (AppTrafficInfoWindow window = new AppTrafficInfoWindow())
        {
            DetailsWindow details = Field<DetailsWindow>(window, "details");
            Call(window, "AddItemApp", new AppTCPUDPConnection("Curl"));
            Field<ToolStripMenuItem>(window, "toTaskbarToolStripMenuItem").PerformClick();
            Assert.True(details.Visible);
            details.ListView.Items[details.FindItemByName("curl")].Checked = true;
            Assert.Equal(0, window.IndexOf("Curl"));
            AppSettings saved = new AppSettings();
            saved.Load();
            Assert.Equal(new[] { "curl" }, saved.MonitoredApplicationsList);
            details.UncheckAll();
            Assert.Equal(-1, window.IndexOf("Curl"));
            Assert.Equal(new[] { "curl" }, AppSettings.Default.MonitoredApplicationsList);
            details.Close();
            // Closing the details window only hides it, so the same instance reopens from the menu
            // and must be disposed by hand at the end.
            Assert.False(details.Visible || details.IsDisposed);
            Field<ToolStripMenuItem>(window, "toTaskbarToolStripMenuItem").PerformClick();
            Assert.True(details.Visible);
            details.Dispose();
        }
    }

    /// <summary>
    /// The options menu item shows the dialog modally, so PerformClick does not return until the
    /// dialog closes. A timer on the UI thread ticks inside that modal loop, finds the dialog,
    /// fills it in and clicks OK. It stops itself first so it cannot act twice.
    /// </summary>
    [Fact]
    public void OptionsSavesTheSettingsAndTheWindowAppliesThem()
    {
        using (AppTrafficInfoWindow window = new AppTrafficInfoWindow())
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                OptionsDialog dialog = Application.OpenForms.OfType<OptionsDialog>().FirstOrDefault();
                if (dialog == null)
                    return;
                timer.Stop();
                Field<NumericUpDown>(dialog, "numPrice").Value = 2;
                Field<ComboBox>(dialog, "cmbShowInfo").SelectedItem = ShowInfo.Costs;
                // The blank lines are dropped and the name is lowercased, which leaves the single
                // entry "curl".
                Field<TextBox>(dialog, "txtMonitored").Text = "Curl\r\n\r\n";
                Field<Button>(dialog, "btnStatusBarColor").BackColor = Color.Navy;
                Field<Button>(dialog, "btnOK").PerformClick();
            };
            timer.Start();
            Field<ToolStripMenuItem>(window, "optionsToolStripMenuItem").PerformClick();
            timer.Dispose();
            Assert.Equal(2, Field<ConnectionsWatcher>(window, "conns").DownloadPricePerMegabyte);
            // Compared through ToArgb, because a named Color such as Navy is not equal to an
            // unnamed Color with the same value.
            Assert.Equal(Color.Navy.ToArgb(), Field<Panel>(window, "panel1").BackColor.ToArgb());
            Assert.Equal("curl: ", Field<ListView>(window, "listView").Items[0].Text);
            // With Costs shown and nothing downloaded yet, the row shows zero in the current
            // culture's currency format.
            Assert.Equal(0.0.ToString("C"), Field<ListView>(window, "listView").Items[0].SubItems[1].Text);
            AppSettings saved = new AppSettings();
            saved.Load();
            Assert.Equal(2, saved.PricePerMegabyte);
            Assert.Equal(ShowInfo.Costs, saved.ShowInfo);
            Assert.Equal(new[] { "curl" }, saved.MonitoredApplicationsList);
        }
    }

    [Fact]
    public void ShowInfoSpeedShowsTheSpeedOfAMonitoredApplication()
    {
        // Saved before the window is built, so the new window starts with Speed shown and curl
        // monitored.
        AppSettings.Default.ShowInfo = ShowInfo.Speed;
        AppSettings.Default.MonitoredApplicationsList.Add("curl");
        AppSettings.Default.Save();
        using (AppTrafficInfoWindow window = new AppTrafficInfoWindow())
        {
            AppTCPUDPConnection app = new AppTCPUDPConnection("curl");
            app.DownloadingRealSpeed = 2048;
            Call(window, "AddItemApp", app);
            // AddItemApp adds the row, and ChangeItemApp fills in row 0 from the application's
            // speed: 2048 bytes per second is written as 2 KB/s.
            Call(window, "ChangeItemApp", app, 0);
            Assert.Equal("2 KB/s", Field<ListView>(window, "listView").Items[0].SubItems[1].Text);
        }
    }

    [Fact]
    public void ExitSavesThePositionForTheNextStart()
    {
        using (AppTrafficInfoWindow window = new AppTrafficInfoWindow())
        {
            window.Location = new Point(10, 20);
            // The Exit handler is called directly, and DoEvents then lets the messages it queued
            // run before conns is checked.
            Call(window, "exitToolStripMenuItem_Click", null, EventArgs.Empty);
            Application.DoEvents();
            Assert.Null(Field<ConnectionsWatcher>(window, "conns"));
        }
        using (AppTrafficInfoWindow next = new AppTrafficInfoWindow())
        {
            // The position saved on exit overrides the -1 coordinates that the constructor saved,
            // so the next window opens at 10,20.
            Assert.Equal(new Point(10, 20), next.Location);
        }
    }

    [Fact]
    public void DraggingWithTheLeftButtonMovesTheWindow()
    {
        using (AppTrafficInfoWindow window = new AppTrafficInfoWindow())
        {
            Point start = window.Location;
            // Pressing at (5,5) and moving to (25,35) with the left button held should move the
            // window by the difference, 20 and 30.
            Call(window, "AppTrafficInfoWindow_MouseDown", window, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Call(window, "AppTrafficInfoWindow_MouseMove", window, new MouseEventArgs(MouseButtons.Left, 1, 25, 35, 0));
            Assert.Equal(new Point(start.X + 20, start.Y + 30), window.Location);
        }
    }
}
