/*
 * Modal form that edits AppSettings.Default. The constructor copies the current settings into the
 * controls, and OK copies them back and saves; Cancel leaves the settings untouched. The proxy and
 * monitored-application lists are edited one entry per line. A blank password box keeps the stored
 * hash.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IpHlpApidotnet;

namespace AppTraffMonLite
{
    public class OptionsDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblInterval;
        private System.Windows.Forms.NumericUpDown numInterval;
        private System.Windows.Forms.CheckBox chkCurrentUser;
        private System.Windows.Forms.Label lblPrice;
        private System.Windows.Forms.NumericUpDown numPrice;
        private System.Windows.Forms.Label lblShowInfo;
        private System.Windows.Forms.ComboBox cmbShowInfo;
        private System.Windows.Forms.CheckBox chkUseProxy;
        private System.Windows.Forms.TextBox txtProxies;
        private System.Windows.Forms.Label lblMonitored;
        private System.Windows.Forms.TextBox txtMonitored;
        private System.Windows.Forms.Button btnStatusBarColor;
        private System.Windows.Forms.Button btnStatusBarTextColor;
        private System.Windows.Forms.Button btnGridColor;
        private System.Windows.Forms.Button btnGridTextColor;
        private System.Windows.Forms.CheckBox chkPassworded;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ColorDialog colorDialog;

        public OptionsDialog()
        {
            InitializeComponent();
            AppSettings settings = AppSettings.Default;
            // Stored values must lie in the control ranges set in InitializeComponent (100 to
            // 3,600,000 ms, price 0 to 1,000,000), or assigning Value throws.
            this.numInterval.Value = settings.ProcessesListRefreshInterval;
            this.chkCurrentUser.Checked = settings.ShowOnlyCurrentUserProcesses;
            this.numPrice.Value = (decimal)settings.PricePerMegabyte;
            // SelectedItem finds the boxed enum among the combo items by Equals.
            this.cmbShowInfo.SelectedItem = settings.ShowInfo;
            this.chkUseProxy.Checked = settings.UseProxy;
            this.txtProxies.Lines = settings.ProxiesList.ToArray();
            this.txtMonitored.Lines = settings.MonitoredApplicationsList.ToArray();
            this.btnStatusBarColor.BackColor = settings.StatusBarColor;
            this.btnStatusBarTextColor.BackColor = settings.StatusBarTextColor;
            this.btnGridColor.BackColor = settings.GridColor;
            this.btnGridTextColor.BackColor = settings.GridTextColor;
            this.chkPassworded.Checked = settings.PasswordedOptions;
        }

        /// <summary>
        /// Splitting on '\n' and trimming also strips the '\r' of Windows line ends. For example,
        /// "a\r\n\r\n b " becomes ["a", "b"].
        /// </summary>
        private static List<string> NonBlankLines(string Text)
        {
            List<string> lines = new List<string>();
            foreach (string line in Text.Split('\n'))
            {
                if (line.Trim().Length > 0)
                    lines.Add(line.Trim());
            }
            return lines;
        }

        /// <summary>
        /// Shared by all four color buttons; each button's BackColor holds its chosen color until
        /// OK copies it into the settings.
        /// </summary>
        private void btnColor_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            this.colorDialog.Color = button.BackColor;
            if (this.colorDialog.ShowDialog(this) == DialogResult.OK)
                button.BackColor = this.colorDialog.Color;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            AppSettings settings = AppSettings.Default;
            settings.ProcessesListRefreshInterval = (int)this.numInterval.Value;
            settings.ShowOnlyCurrentUserProcesses = this.chkCurrentUser.Checked;
            settings.PricePerMegabyte = (double)this.numPrice.Value;
            settings.ShowInfo = (ShowInfo)this.cmbShowInfo.SelectedItem;
            settings.UseProxy = this.chkUseProxy.Checked;
            settings.ProxiesList = NonBlankLines(this.txtProxies.Text);
            // Lowercased so DetailsWindow's lowercase comparisons match.
            settings.MonitoredApplicationsList = NonBlankLines(this.txtMonitored.Text.ToLower());
            settings.StatusBarColor = this.btnStatusBarColor.BackColor;
            settings.StatusBarTextColor = this.btnStatusBarTextColor.BackColor;
            settings.GridColor = this.btnGridColor.BackColor;
            settings.GridTextColor = this.btnGridTextColor.BackColor;
            settings.PasswordedOptions = this.chkPassworded.Checked;
            // The hash is replaced only when a new password was typed.
            if (this.txtPassword.Text.Length > 0)
                settings.PasswordHash = PasswordDialog.Hash(this.txtPassword.Text);
            // btnOK has DialogResult.OK, so the dialog closes after this handler returns.
            settings.Save();
        }

        private void InitializeComponent()
        {
            this.lblInterval = new System.Windows.Forms.Label();
            this.numInterval = new System.Windows.Forms.NumericUpDown();
            this.chkCurrentUser = new System.Windows.Forms.CheckBox();
            this.lblPrice = new System.Windows.Forms.Label();
            this.numPrice = new System.Windows.Forms.NumericUpDown();
            this.lblShowInfo = new System.Windows.Forms.Label();
            this.cmbShowInfo = new System.Windows.Forms.ComboBox();
            this.chkUseProxy = new System.Windows.Forms.CheckBox();
            this.txtProxies = new System.Windows.Forms.TextBox();
            this.lblMonitored = new System.Windows.Forms.Label();
            this.txtMonitored = new System.Windows.Forms.TextBox();
            this.btnStatusBarColor = new System.Windows.Forms.Button();
            this.btnStatusBarTextColor = new System.Windows.Forms.Button();
            this.btnGridColor = new System.Windows.Forms.Button();
            this.btnGridTextColor = new System.Windows.Forms.Button();
            this.chkPassworded = new System.Windows.Forms.CheckBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.SuspendLayout();
            this.lblInterval.AutoSize = true;
            this.lblInterval.Location = new System.Drawing.Point(12, 14);
            this.lblInterval.Text = "Refresh interval, ms:";
            this.numInterval.Increment = new decimal(100);
            this.numInterval.Location = new System.Drawing.Point(200, 12);
            this.numInterval.Maximum = new decimal(3600000);
            this.numInterval.Minimum = new decimal(100);
            this.numInterval.Size = new System.Drawing.Size(260, 20);
            this.chkCurrentUser.AutoSize = true;
            this.chkCurrentUser.Location = new System.Drawing.Point(12, 40);
            this.chkCurrentUser.Text = "Show only the current user's processes";
            this.lblPrice.AutoSize = true;
            this.lblPrice.Location = new System.Drawing.Point(12, 70);
            this.lblPrice.Text = "Price per megabyte:";
            this.numPrice.DecimalPlaces = 4;
            this.numPrice.Location = new System.Drawing.Point(200, 68);
            this.numPrice.Maximum = new decimal(1000000);
            this.numPrice.Size = new System.Drawing.Size(260, 20);
            this.lblShowInfo.AutoSize = true;
            this.lblShowInfo.Location = new System.Drawing.Point(12, 98);
            this.lblShowInfo.Text = "Show:";
            this.cmbShowInfo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbShowInfo.Items.AddRange(new object[] {
            ShowInfo.Traffic,
            ShowInfo.Costs,
            ShowInfo.Speed});
            this.cmbShowInfo.Location = new System.Drawing.Point(200, 96);
            this.cmbShowInfo.Size = new System.Drawing.Size(260, 21);
            this.chkUseProxy.AutoSize = true;
            this.chkUseProxy.Location = new System.Drawing.Point(12, 126);
            this.chkUseProxy.Text = "Use proxy (one a line):";
            this.txtProxies.Location = new System.Drawing.Point(200, 124);
            this.txtProxies.Multiline = true;
            this.txtProxies.Size = new System.Drawing.Size(260, 60);
            this.lblMonitored.AutoSize = true;
            this.lblMonitored.Location = new System.Drawing.Point(12, 194);
            this.lblMonitored.Text = "Monitored applications:";
            this.txtMonitored.Location = new System.Drawing.Point(200, 192);
            this.txtMonitored.Multiline = true;
            this.txtMonitored.Size = new System.Drawing.Size(260, 60);
            this.btnStatusBarColor.Location = new System.Drawing.Point(12, 262);
            this.btnStatusBarColor.Size = new System.Drawing.Size(108, 23);
            this.btnStatusBarColor.Text = "Status bar...";
            this.btnStatusBarColor.Click += new System.EventHandler(this.btnColor_Click);
            this.btnStatusBarTextColor.Location = new System.Drawing.Point(126, 262);
            this.btnStatusBarTextColor.Size = new System.Drawing.Size(108, 23);
            this.btnStatusBarTextColor.Text = "Status text...";
            this.btnStatusBarTextColor.Click += new System.EventHandler(this.btnColor_Click);
            this.btnGridColor.Location = new System.Drawing.Point(240, 262);
            this.btnGridColor.Size = new System.Drawing.Size(108, 23);
            this.btnGridColor.Text = "Grid...";
            this.btnGridColor.Click += new System.EventHandler(this.btnColor_Click);
            this.btnGridTextColor.Location = new System.Drawing.Point(354, 262);
            this.btnGridTextColor.Size = new System.Drawing.Size(108, 23);
            this.btnGridTextColor.Text = "Grid text...";
            this.btnGridTextColor.Click += new System.EventHandler(this.btnColor_Click);
            this.chkPassworded.AutoSize = true;
            this.chkPassworded.Location = new System.Drawing.Point(12, 296);
            this.chkPassworded.Text = "Password-protected options";
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 326);
            this.lblPassword.Text = "New password:";
            this.txtPassword.Location = new System.Drawing.Point(200, 324);
            this.txtPassword.Size = new System.Drawing.Size(260, 20);
            this.txtPassword.UseSystemPasswordChar = true;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(304, 360);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(385, 360);
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(472, 395);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lblInterval,
            this.numInterval,
            this.chkCurrentUser,
            this.lblPrice,
            this.numPrice,
            this.lblShowInfo,
            this.cmbShowInfo,
            this.chkUseProxy,
            this.txtProxies,
            this.lblMonitored,
            this.txtMonitored,
            this.btnStatusBarColor,
            this.btnStatusBarTextColor,
            this.btnGridColor,
            this.btnGridTextColor,
            this.chkPassworded,
            this.lblPassword,
            this.txtPassword,
            this.btnOK,
            this.btnCancel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "OptionsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
