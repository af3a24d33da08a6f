/*
 * Shows a small borderless, always-on-top window listing per-application download figures and a
 * total, fed by a ConnectionsWatcher. The constructor loads settings, configures log4net, places
 * the window and creates the watcher. The Load handler subscribes to the watcher's
 * MonitoredApplications events and starts it. Those events arrive through Invoke and rebuild or
 * update the row list of a separate DetailsWindow. Ticking a row there adds it to or removes it
 * from this window's compact list, which Add, the indexer and ResortItems keep ordered by the
 * numeric value stored in each row's Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using log4net;
using log4net.Config;
using log4net.Appender;
using System.IO;
using System.Timers;
using System.Reflection;
using AppTrafficMonitor;
using IpHlpApidotnet;
using System.Security.Principal;


namespace AppTraffMonLite
{
    public class AppTrafficInfoWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Created in the constructor and shared with the DetailsWindow; set to null on exit after
        /// its devices are closed.
        /// </summary>
        private AppTrafficMonitor.ConnectionsWatcher conns=null;
        /// <summary>
        /// Secondary window whose checkable list mirrors every monitored application; its ItemCheck
        /// event is wired to ListView_ItemCheck in the constructor.
        /// </summary>
        private DetailsWindow details = new DetailsWindow();
        /// <summary>
        /// Cursor offset inside the control at the last left-button press; MouseMove subtracts it
        /// so the grabbed point stays under the cursor while dragging.
        /// </summary>
        private int _x;
        private int _y;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contexMenu;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toTaskbarToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTotal;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader colProcess;
        private System.Windows.Forms.ColumnHeader colValue;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;

        public AppTrafficInfoWindow()
        {
            // Settings are loaded before KeyName is assigned and before anything reads CoordX,
            // CoordY or the options that SetOptions copies.
            IpHlpApidotnet.AppSettings.Default.Load();
            IpHlpApidotnet.AppSettings.Default.KeyName = "AppTrafficMonitorLite";
            // log4net.config is looked up next to the entry assembly, not in the current working
            // directory.
            string pathToContentRoot = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            string path = System.IO.Path.Combine(pathToContentRoot, "log4net.config");
            log4net.Config.DOMConfigurator.Configure(new FileInfo(path));
            
            // These delegates are built before the watcher exists so that the
            // MonitoredApplications_* handlers can pass them to Invoke.
            m_AddNewItemApp = new AddNewItemApp(this.AddItemApp);
            m_InsertItemApp = new InsertItemApp(this.AddOrInsertItemApp);
            m_ChangedItemApp = new ChangedItemApp(this.ChangeItemApp);
            
            InitializeComponent();
            details.ListView.ItemCheck += new ItemCheckEventHandler(this.ListView_ItemCheck);
            this.Clear();
                        
            this.ForeColor = System.Drawing.Color.Teal;
            this.BackColor = System.Drawing.Color.Teal;
   
            // By default the window sits in the bottom-right corner of the working area; a saved
            // coordinate of 0 or more replaces it but is capped at that corner. Example: working
            // width 1920 and form width 200 give x = 1720; a saved 1800 becomes 1720, a saved 300
            // stays 300, and -1 keeps 1720.
            int x = Screen.GetWorkingArea(this).Width - this.Width;
            int y = Screen.GetWorkingArea(this).Height - this.Height;

            if (IpHlpApidotnet.AppSettings.Default.CoordX >= 0)
                x = IpHlpApidotnet.AppSettings.Default.CoordX > x ? x : IpHlpApidotnet.AppSettings.Default.CoordX;
            if (IpHlpApidotnet.AppSettings.Default.CoordY >= 0)
                y = IpHlpApidotnet.AppSettings.Default.CoordY > y ? y : IpHlpApidotnet.AppSettings.Default.CoordY;

            Location = new Point(x, y);
 
            ChangeWindowHeight();
            conns = new ConnectionsWatcher();
            // SetOptions needs conns, so it must follow the watcher's construction.
            SetOptions();
            conns.Refresh(IpHlpApidotnet.Protocol.TCP);
            conns.Timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
            details.ConnectionsWatcher = conns;

            try
            {
                Process p = Process.GetCurrentProcess();
                // Writes the current maximum working-set size back to the process. Any exception
                // is swallowed, and ShrinkTimer_Elapsed repeats the same step.
                p.MaxWorkingSet = p.MaxWorkingSet;
                p.Dispose();
            }
            catch { }

            // Fires every 60000 ms (one minute) on a System.Timers thread to repeat the
            // working-set assignment.
            System.Timers.Timer shrinkTimer = new System.Timers.Timer();
            shrinkTimer.Interval = 60000;
            shrinkTimer.Elapsed += new ElapsedEventHandler(ShrinkTimer_Elapsed);
            shrinkTimer.Start();

        }

        /// <summary>
        /// Pushes the current settings into the watcher and recolours the status bar and list; it
        /// is called at startup and again after the Options dialog is accepted.
        /// </summary>
        private void SetOptions()
        {
            conns.ProcessesListRefreshInterval = AppSettings.Default.ProcessesListRefreshInterval;
            conns.ShowOnlyCurrentUserProcesses = AppSettings.Default.ShowOnlyCurrentUserProcesses;
            conns.DownloadPricePerMegabyte = AppSettings.Default.PricePerMegabyte;
            conns.UseProxy = AppSettings.Default.UseProxy;

            // The proxy list is cleared before refilling, so repeated calls do not accumulate
            // entries.
            conns.ProxiesList.Clear();
            conns.ProxiesList.InsertRange(0, AppSettings.Default.ProxiesList);

            this.panel1.BackColor = AppSettings.Default.StatusBarColor;
            this.lblTotal.ForeColor = AppSettings.Default.StatusBarTextColor;
            this.listView.BackColor = AppSettings.Default.GridColor;
            this.listView.ForeColor = AppSettings.Default.GridTextColor;

        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Handles check changes in the DetailsWindow list. A newly checked row is added here with
        /// the value held in its Tag, or 0 if the Tag is null. An unchecked row is removed by name.
        /// If the name is not listed, IndexOf gives -1 and RemoveAt throws, which the catch
        /// absorbs.
        /// </summary>
        private void ListView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                if (e.CurrentValue != e.NewValue)
                {
                    double val = 0;
                    if(details.ListView.Items[e.Index].Tag!=null)
                        val = (double)details.ListView.Items[e.Index].Tag;
                    if (e.NewValue == CheckState.Checked)
                        this.Add(details.ListView.Items[e.Index].Text, val);
                    else
                        this.listView.Items.RemoveAt(this.IndexOf(details.ListView.Items[e.Index].Text));
                }
            }
            catch { }
        }

        /// <summary>
        /// Only a left-button drag moves the window. The new position is the cursor's screen point
        /// minus the offset recorded in MouseDown.
        /// </summary>
        private void AppTrafficInfoWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                System.Drawing.Point cursorPosition = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
                Left = cursorPosition.X - _x;
                Top = cursorPosition.Y - _y;
            }
        }

        private void ShrinkTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                Process p = Process.GetCurrentProcess();
                p.MaxWorkingSet = p.MaxWorkingSet;
                p.Dispose();
            }
            catch { }
        }

        private void AppTrafficInfoWindow_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _x = e.X;
                _y = e.Y;
            }
        }

        /// <summary>
        /// Rebuilds the whole DetailsWindow list from the watcher's MonitoredApplications in their
        /// current order, appending each entry.
        /// </summary>
        private void RefreshUpper()
        {
            details.ListView.Items.Clear();
            for (int i = 0; i < conns.MonitoredApplications.Count; i++)
            {
                AddItemApp(conns.MonitoredApplications[i]);
            }
        }

        delegate void AddNewItemApp(AppTrafficMonitor.AppTCPUDPConnection item);
        AddNewItemApp m_AddNewItemApp;

        private void AddItemApp(AppTrafficMonitor.AppTCPUDPConnection conn)
        {
            try
            {
                // -1 tells AddOrInsertItemApp to append instead of inserting.
                AddOrInsertItemApp(conn, -1);
            }
            catch { }
        }

        private bool IsCheckedItem(string ProcessName)
        {
            // The name is lowercased before the lookup, so only lowercase entries in
            // MonitoredApplicationsList can match.
            return AppSettings.Default.MonitoredApplicationsList.Contains(ProcessName.ToLower());
        }

        private void ChangeWindowHeight()
        {
            // When the list is empty, GetItemRect(0) throws and the catch leaves Height unchanged.
            // Otherwise the height is the status panel plus one row height per item, e.g. 20 + 16
            // × 3 = 68.
            if (listView.Items.Count > -1)
            {
                try
                {
                    int itemHeight = listView.GetItemRect(0).Height;
                    Height = panel1.Height + itemHeight * listView.Items.Count;
                }
                catch { }
            }
        }

        delegate void InsertItemApp(AppTrafficMonitor.AppTCPUDPConnection item, int Position);
        InsertItemApp m_InsertItemApp;

        /// <summary>
        /// Puts a row for conn into the DetailsWindow list, at Position or at the end when Position
        /// is -1. A process named in the settings is also added to the compact list and shown
        /// ticked. Sub-items follow the name in this order: traffic, speed, and the value chosen by
        /// ShowInfo. The Tag keeps that value as a double for ListView_ItemCheck.
        /// </summary>
        private void AddOrInsertItemApp(AppTrafficMonitor.AppTCPUDPConnection conn, int Position)
        {
            try
            {
                ListViewItem item = null;
                if (Position != -1)
                    item = details.ListView.Items.Insert(Position, conn.ProcessName);
                else
                    item = details.ListView.Items.Add(conn.ProcessName);
                // An empty process name is never ticked or added to the compact list.
                if (this.IsCheckedItem(conn.ProcessName) && conn.ProcessName != String.Empty)
                {
                    this.Add(conn.ProcessName, conn.DownloadedCosts);
                    item.Checked = true;
                }
                else
                    item.Checked = false;

                item.SubItems.Add(Utils.TrafficToStr(conn.DownloadedUseful, conn.DownloadedReal));
                item.SubItems.Add(conn.DownloadingSpeed);
                double val = GetProcessInfoValue(conn);
                item.SubItems.Add(ConvertProcessInfoToStr(val));
                item.Tag = val;
            }
            catch { }
        }

        /// <summary>
        /// Picks the number shown per application by the ShowInfo setting: costs, real speed, or by
        /// default real downloaded traffic.
        /// </summary>
        private double GetProcessInfoValue(AppTrafficMonitor.AppTCPUDPConnection conn)
        {
            switch (AppSettings.Default.ShowInfo)
            {
                case ShowInfo.Costs:
                    return conn.DownloadedCosts;
                case ShowInfo.Speed:
                    return conn.DownloadingRealSpeed;
                default:
                    return conn.DownloadedReal;
            }
        }

        /// <summary>
        /// Formats a value to match GetProcessInfoValue. Costs use the current culture's currency
        /// format ("C"); the other two modes use Utils.TrafficToStr with the flag set for speed.
        /// </summary>
        private string ConvertProcessInfoToStr(double Value)
        {
            switch (AppSettings.Default.ShowInfo)
            {
                case ShowInfo.Costs:
                    return Value.ToString("C");
                case ShowInfo.Speed:
                    return Utils.TrafficToStr(Value, true);
                default:
                    return Utils.TrafficToStr(Value, false);
            }
        }

        /// <summary>
        /// In speed mode there is no total, so 0 is returned and the label shows a formatted zero.
        /// </summary>
        private double GetTotalInfo()
        {
            switch (AppSettings.Default.ShowInfo)
            {
                case ShowInfo.Costs:
                    return conns.MonitoredApplications.DownloadedCosts;
                case ShowInfo.Speed:
                    return 0;
                default:
                    return conns.MonitoredApplications.Downloaded;
            }
        }

        delegate void ChangedItemApp(AppTrafficMonitor.AppTCPUDPConnection item, int Position);

        ChangedItemApp m_ChangedItemApp;

        /// <summary>
        /// Refreshes the DetailsWindow row at Position in place, finding each sub-item through the
        /// DetailsWindow column indexes. The Tag is set to the costs figure. The total label is
        /// recomputed, and the compact list is updated through the indexer, which ignores
        /// applications that are not listed.
        /// </summary>
        private void ChangeItemApp(AppTrafficMonitor.AppTCPUDPConnection conn, int Position)
        {  
            try
            {
                ListViewItem item = details.ListView.Items[Position];
                item.Tag = conn.DownloadedCosts;
                item.SubItems[this.details.colProcessProc.Index].Text = conn.ProcessName;
                item.SubItems[this.details.colDownloadedProc.Index].Text = Utils.TrafficToStr(conn.DownloadedUseful, conn.DownloadedReal);
                item.SubItems[this.details.colDownloadingSpeed.Index].Text = conn.DownloadingSpeed;
                item.SubItems[this.details.colDownloadedCost.Index].Text = conn.DownloadedCosts.ToString("C");
                this.TotalSum = ConvertProcessInfoToStr(this.GetTotalInfo());
                this[conn.ProcessName]=GetProcessInfoValue(conn);
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the compact list from the names in MonitoredApplicationsList. A name the
        /// watcher does not know yet still gets a row with value 0.
        /// </summary>
        public void RefreshMonitoredAppsList()
        {
            this.listView.Items.Clear();

            foreach (string s in AppSettings.Default.MonitoredApplicationsList)
            {
                AppTrafficMonitor.AppTCPUDPConnection conn = conns.MonitoredApplications[s];
                double val=0;
                if (conn != null)
                {
                    val = GetProcessInfoValue(conn);
                    Add(conn.ProcessName, val);
                }
                else
                {
                    Add(s, val);                    
                }
            }
        }

        /// <summary>
        /// Write-only; the prefix depends on ShowInfo. In costs mode, for example, the label
        /// becomes "Total costs: " followed by the formatted amount.
        /// </summary>
        public string TotalSum
        {
            set
            {
                string str = "Total ";
                switch (AppSettings.Default.ShowInfo)
                {
                    case ShowInfo.Costs:
                        str += "costs: ";
                        break;
                    case ShowInfo.Speed:
                        str += ": ";
                        break;
                    default:
                        str += "traffic: ";
                        break;
                }
                lblTotal.Text = str + value;
            }
        }

        /// <summary>
        /// Returns the first compact-list row whose trimmed text starts with Item, ignoring case,
        /// or -1. The prefix test lets a bare name match row text that ends in ": ".
        /// </summary>
        public int IndexOf(string Item)
        {
            for (int i = 0; i < this.listView.Items.Count; i++)
            {
                string text=this.listView.Items[i].Text;
                if (text.Trim().ToLower().StartsWith(Item.ToLower()))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Write-only; sets a listed application's value text and Tag, then reorders. Names not in
        /// the list are ignored.
        /// </summary>
        public double this[string Item]
        {
            set
            {
                int ind = this.IndexOf(Item);
                if (ind > -1)
                {
                    this.listView.Items[ind].SubItems[1].Text = this.ConvertProcessInfoToStr(value);
                    this.listView.Items[ind].Tag = value;
                    this.ResortItems();
                }
            }
        }

        /// <summary>
        /// Makes one pass swapping neighbours whenever the upper row has a smaller Tag. Example:
        /// Tags [1, 3, 2] become [3, 1, 2] and then [3, 2, 1]. Every row's Tag must hold a double
        /// for the casts to succeed.
        /// </summary>
        private void ResortItems()
        {
            for (int i = 0; i < this.listView.Items.Count - 1; i++)
            {
                if ((double)this.listView.Items[i].Tag < (double)this.listView.Items[i + 1].Tag)
                {
                    ListViewItem item=this.listView.Items[i + 1];
                    this.listView.Items.RemoveAt(i + 1);
                    this.listView.Items.Insert(i, item);
                }
            }
        }

        public void Clear()
        {
            this.listView.Items.Clear();
        }

        /// <summary>
        /// A new name is appended as "name: " with its value in the second column and the window
        /// grown to fit; an existing row only gets new text and a new Tag. Both paths store Value
        /// in the Tag before resorting.
        /// </summary>
        public void Add(string Item, double Value)
        {
            int ind = this.IndexOf(Item);
            if (ind == -1)
            {
                ListViewItem item = this.listView.Items.Add(Item + ": ");
                item.SubItems.Add(ConvertProcessInfoToStr(Value));
                ChangeWindowHeight();
                item.Tag = Value;
            }
            else
            {
                this.listView.Items[ind].SubItems[1].Text = ConvertProcessInfoToStr(Value);
                this.listView.Items[ind].Tag = Value;
            }
            this.ResortItems();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Exiting requires the same check as Options; if it fails, the window stays open.
            if( CheckPassword() )
            {
                if (conns != null)
                {
                    // Devices are closed before the window position is saved and the application
                    // exits.
                    conns.CloseDevices();
                    conns = null;
                }
                
                IpHlpApidotnet.AppSettings.Default.CoordX = Left;
                IpHlpApidotnet.AppSettings.Default.CoordY = Top;
                IpHlpApidotnet.AppSettings.Default.Save();

                Application.Exit();
            }
        }

        /// <summary>
        /// Shows the details window, creating a new one if the old one was closed and disposed.
        /// </summary>
        private void toTaskbarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (details == null || details.IsDisposed)
                details = new DetailsWindow();
            details.Show();
            details.WindowState = System.Windows.Forms.FormWindowState.Normal;
            details.Activate();
            details.Focus();
        }

        /// <summary>
        /// Called by the watcher, possibly off the UI thread. Invoke runs the update on the form's
        /// thread and waits for it, and any exception, such as one from a disposed form, is
        /// swallowed. The two handlers below work the same way.
        /// </summary>
        void MonitoredApplications_ItemChanged(object sender, AppTCPUDPConnection item, int Pos)
        {
            try
            {
                this.Invoke(m_ChangedItemApp, new object[] { item, Pos });
            }
            catch
            { }
        }

        void MonitoredApplications_ItemInserted(object sender, AppTCPUDPConnection item, int Position)
        {
            try
            {
                this.Invoke(m_InsertItemApp, new object[] { item, Position });
            }
            catch
            { }
        }

        void MonitoredApplications_ItemAdded(object sender, AppTCPUDPConnection item)
        {
            try
            {
                this.Invoke(m_AddNewItemApp, new object[] { item });
            }
            catch
            { }
        }

        /// <summary>
        /// The handlers are attached before the initial RefreshUpper and before Start, so changes
        /// made after the snapshot still reach the window.
        /// </summary>
        private void AppTrafficInfoWindow_Load(object sender, EventArgs e)
        {
            conns.MonitoredApplications.ItemAdded += new MonitoredApplications.ItemAddedEvent(this.MonitoredApplications_ItemAdded);
            conns.MonitoredApplications.ItemInserted += new MonitoredApplications.ItemInsertedEvent(this.MonitoredApplications_ItemInserted);
            conns.MonitoredApplications.ItemChanged += new MonitoredApplications.ItemChangedEvent(this.MonitoredApplications_ItemChanged);
           
            RefreshUpper();
            conns.IsDumpToFile = false;
            conns.Start();
        }

        /// <summary>
        /// The name column is fixed at 60 pixels and the value column takes the rest; for example,
        /// a width of 200 leaves 140.
        /// </summary>
        private void listView_Resize(object sender, EventArgs e)
        {
            listView.Columns[colProcess.Index].Width = 60;
            listView.Columns[colValue.Index].Width = listView.Width - listView.Columns[colProcess.Index].Width;
        }

        /// <summary>
        /// Returns true when options are not password-protected, when the current Windows user is
        /// in the Administrators role, or when the stored hash is 0. Otherwise the dialog must
        /// close with OK and produce the stored hash.
        /// </summary>
        private bool CheckPassword()
        {
            PasswordDialog dlgPswd = new PasswordDialog();
            if (AppSettings.Default.PasswordedOptions)
            {
                WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(currentUser);
                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                    return true;
                if (AppSettings.Default.PasswordHash != 0)
                    return (dlgPswd.ShowDialog() == DialogResult.OK && dlgPswd.PasswordHash == AppSettings.Default.PasswordHash);
            }
            return true;
        }

        /// <summary>
        /// After the check passes and the dialog is accepted, settings are reapplied. DetailsWindow
        /// ticks are then reset to match MonitoredApplicationsList, and the compact list is rebuilt
        /// from it.
        /// </summary>
        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool ok = CheckPassword();

            OptionsDialog dlgOptions = new OptionsDialog();
            if (ok && dlgOptions.ShowDialog()==DialogResult.OK)
            {
                SetOptions();

                this.details.UncheckAll();
                int index;
                foreach (string s in AppSettings.Default.MonitoredApplicationsList)
                {
                    index = details.FindItemByName(s);
                    if(index>-1)
                        details.ListView.Items[index].Checked=true;
                }

                RefreshMonitoredAppsList();
            }
        }

        /// <summary>
        /// Shows a fixed About text that includes Application.ProductVersion.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show(this, "Applications Traffic Monitor\n" +
                "ver."+Application.ProductVersion+"\n" +
                "Developer: John Sample\n" +
                "Copyright (c) 2006 Contoso Ltd\n"+
                "mailto: support@contoso.example\n\n"+
                "http://www.contoso.example\n\n" +
                "I would like to thank:\n" +
                "WinPCap Project: http://www.winpcap.org\n" +
                "SharpPcap Project: http://www.pcaplib-author.example",
                "About...", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Releases the designer-created components, including the notify icon and its menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the borderless, 80%-opaque, topmost form, which has no taskbar button. The notify
        /// icon's context menu carries all the commands. The drag handlers are attached to the
        /// form, the total label and the list, so pressing on any of them moves the window.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppTrafficInfoWindow));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contexMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toTaskbarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblTotal = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.listView = new System.Windows.Forms.ListView();
            this.colProcess = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.contexMenu.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contexMenu;
            resources.ApplyResources(this.notifyIcon, "notifyIcon");
            // 
            // contexMenu
            // 
            this.contexMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toTaskbarToolStripMenuItem,
            this.optionsToolStripMenuItem,
            this.aboutToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.contexMenu.Name = "contexMenu";
            resources.ApplyResources(this.contexMenu, "contexMenu");
            // 
            // toTaskbarToolStripMenuItem
            // 
            this.toTaskbarToolStripMenuItem.Name = "toTaskbarToolStripMenuItem";
            resources.ApplyResources(this.toTaskbarToolStripMenuItem, "toTaskbarToolStripMenuItem");
            this.toTaskbarToolStripMenuItem.Click += new System.EventHandler(this.toTaskbarToolStripMenuItem_Click);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            resources.ApplyResources(this.optionsToolStripMenuItem, "optionsToolStripMenuItem");
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.DarkSlateGray;
            this.panel1.Controls.Add(this.lblTotal);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // lblTotal
            // 
            resources.ApplyResources(this.lblTotal, "lblTotal");
            this.lblTotal.ForeColor = System.Drawing.Color.Red;
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AppTrafficInfoWindow_MouseDown);
            this.lblTotal.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AppTrafficInfoWindow_MouseMove);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.listView);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // listView
            // 
            this.listView.AutoArrange = false;
            this.listView.BackColor = System.Drawing.Color.Teal;
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colProcess,
            this.colValue});
            resources.ApplyResources(this.listView, "listView");
            this.listView.ForeColor = System.Drawing.Color.White;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Scrollable = false;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.Resize += new System.EventHandler(this.listView_Resize);
            this.listView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AppTrafficInfoWindow_MouseMove);
            this.listView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AppTrafficInfoWindow_MouseDown);
            // 
            // colProcess
            // 
            resources.ApplyResources(this.colProcess, "colProcess");
            // 
            // colValue
            // 
            resources.ApplyResources(this.colValue, "colValue");
            // 
            // AppTrafficInfoWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Teal;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AppTrafficInfoWindow";
            this.Opacity = 0.8;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AppTrafficInfoWindow_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AppTrafficInfoWindow_MouseDown);
            this.Load += new System.EventHandler(this.AppTrafficInfoWindow_Load);
            this.contexMenu.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
