/*
 * Form listing applications with their downloaded bytes, speed and costs. Ticking a row's checkbox
 * adds or removes its lowercased name in the monitored-applications setting and saves the settings
 * at once. Closing the form by the user only hides it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppTrafficMonitor;
using IpHlpApidotnet;

namespace AppTraffMonLite
{
    public class DetailsWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set while UncheckAll runs, so that clearing every checkbox leaves the saved list
        /// unchanged.
        /// </summary>
        private bool keepMonitoredList = false;

        private System.Windows.Forms.ListView listView;
        public System.Windows.Forms.ColumnHeader colProcessProc;
        public System.Windows.Forms.ColumnHeader colDownloadedProc;
        public System.Windows.Forms.ColumnHeader colDownloadingSpeed;
        public System.Windows.Forms.ColumnHeader colDownloadedCost;

        public DetailsWindow()
        {
            InitializeComponent();
        }

        public ConnectionsWatcher ConnectionsWatcher { get; set; }

        public System.Windows.Forms.ListView ListView
        {
            get { return this.listView; }
        }

        public int FindItemByName(string ProcessName)
        {
            for (int i = 0; i < this.listView.Items.Count; i++)
            {
                // Compares the first-column text, ignoring case; returns -1 when no row matches.
                if (String.Equals(this.listView.Items[i].Text, ProcessName, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public void UncheckAll()
        {
            this.keepMonitoredList = true;
            foreach (ListViewItem item in this.listView.Items)
                item.Checked = false;
            this.keepMonitoredList = false;
        }

        private void listView_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            List<string> monitored = AppSettings.Default.MonitoredApplicationsList;
            // Lowercased to match the names that OptionsDialog stores.
            string name = this.listView.Items[e.Index].Text.ToLower();
            // ItemCheck fires before the state changes, so e.NewValue is the coming state. If the
            // list already agrees with it, for example when checking a name already present,
            // nothing is added or saved.
            if (this.keepMonitoredList || (e.NewValue == CheckState.Checked) == monitored.Contains(name))
                return;
            if (e.NewValue == CheckState.Checked)
                monitored.Add(name);
            else
                monitored.Remove(name);
            AppSettings.Default.Save();
        }

        private void DetailsWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only closes started by the user are turned into Hide; other close reasons let the
            // form close.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void InitializeComponent()
        {
            this.listView = new System.Windows.Forms.ListView();
            this.colProcessProc = new System.Windows.Forms.ColumnHeader();
            this.colDownloadedProc = new System.Windows.Forms.ColumnHeader();
            this.colDownloadingSpeed = new System.Windows.Forms.ColumnHeader();
            this.colDownloadedCost = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            this.listView.CheckBoxes = true;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colProcessProc,
            this.colDownloadedProc,
            this.colDownloadingSpeed,
            this.colDownloadedCost});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.Name = "listView";
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listView_ItemCheck);
            this.colProcessProc.Text = "Application";
            this.colProcessProc.Width = 140;
            this.colDownloadedProc.Text = "Downloaded (useful / real)";
            this.colDownloadedProc.Width = 180;
            this.colDownloadingSpeed.Text = "Speed";
            this.colDownloadingSpeed.Width = 90;
            this.colDownloadedCost.Text = "Costs";
            this.colDownloadedCost.Width = 80;
            this.ClientSize = new System.Drawing.Size(510, 300);
            this.Controls.Add(this.listView);
            this.Name = "DetailsWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Applications Traffic Monitor Lite";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DetailsWindow_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
