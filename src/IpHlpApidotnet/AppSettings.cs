/*
 * Process-wide settings, held in the singleton Default and stored under HKCU\Software\KeyName.
 * Save writes every field. Integers and colors go in as DWORDs, with colors in ARGB form; booleans
 * and the price go in as strings; lists go in as multi-strings. Load reads them back with matching
 * casts and keeps the current field values for anything that is missing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Microsoft.Win32;

namespace IpHlpApidotnet
{
    public class AppSettings
    {
        public static readonly AppSettings Default = new AppSettings();

        /// <summary>
        /// The subkey name under Software; changing it before Load or Save points both at another
        /// key.
        /// </summary>
        public string KeyName = "AppTrafficMonitorLite";
        public int CoordX = -1;
        public int CoordY = -1;
        public int ProcessesListRefreshInterval = 1000;
        public bool ShowOnlyCurrentUserProcesses = false;
        public bool UseProxy = false;
        public bool PasswordedOptions = false;
        public double PricePerMegabyte = 0;
        public List<string> ProxiesList = new List<string>();
        public List<string> MonitoredApplicationsList = new List<string>();
        public Color StatusBarColor = Color.DarkSlateGray;
        public Color StatusBarTextColor = Color.Red;
        public Color GridColor = Color.Teal;
        public Color GridTextColor = Color.White;
        public ShowInfo ShowInfo = ShowInfo.Traffic;
        /// <summary>
        /// Holds the output of PasswordDialog.Hash for the options password.
        /// </summary>
        public int PasswordHash = 0;

        public void Load()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\" + this.KeyName))
            {
                // When the key does not exist yet, every field keeps its current value.
                if (key == null)
                    return;
                // These casts expect DWORD values; a value of another registry kind stored under
                // the same name throws InvalidCastException.
                this.CoordX = (int)key.GetValue("CoordX", this.CoordX);
                this.CoordY = (int)key.GetValue("CoordY", this.CoordY);
                this.ProcessesListRefreshInterval = (int)key.GetValue("ProcessesListRefreshInterval", this.ProcessesListRefreshInterval);
                // Convert.ToBoolean accepts both the "True"/"False" strings written by Save and
                // the bool default.
                this.ShowOnlyCurrentUserProcesses = Convert.ToBoolean(key.GetValue("ShowOnlyCurrentUserProcesses", this.ShowOnlyCurrentUserProcesses));
                this.UseProxy = Convert.ToBoolean(key.GetValue("UseProxy", this.UseProxy));
                this.PasswordedOptions = Convert.ToBoolean(key.GetValue("PasswordedOptions", this.PasswordedOptions));
                // Invariant culture makes "0.5" round-trip whatever decimal separator the user's
                // locale uses.
                this.PricePerMegabyte = Convert.ToDouble(key.GetValue("PricePerMegabyte", this.PricePerMegabyte), CultureInfo.InvariantCulture);
                // The default is passed as a string array so that it matches the multi-string type
                // returned from the registry.
                this.ProxiesList = new List<string>((string[])key.GetValue("ProxiesList", this.ProxiesList.ToArray()));
                this.MonitoredApplicationsList = new List<string>((string[])key.GetValue("MonitoredApplicationsList", this.MonitoredApplicationsList.ToArray()));
                // Colors come back from their ARGB value, so a named color returns as an unnamed
                // color with the same components.
                this.StatusBarColor = Color.FromArgb((int)key.GetValue("StatusBarColor", this.StatusBarColor.ToArgb()));
                this.StatusBarTextColor = Color.FromArgb((int)key.GetValue("StatusBarTextColor", this.StatusBarTextColor.ToArgb()));
                this.GridColor = Color.FromArgb((int)key.GetValue("GridColor", this.GridColor.ToArgb()));
                this.GridTextColor = Color.FromArgb((int)key.GetValue("GridTextColor", this.GridTextColor.ToArgb()));
                // The enum is stored as an int, and the cast does not reject values outside the
                // defined members.
                this.ShowInfo = (ShowInfo)(int)key.GetValue("ShowInfo", (int)this.ShowInfo);
                this.PasswordHash = (int)key.GetValue("PasswordHash", this.PasswordHash);
            }
        }

        public void Save()
        {
            // CreateSubKey opens the key or creates it on the first save.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + this.KeyName))
            {
                key.SetValue("CoordX", this.CoordX);
                key.SetValue("CoordY", this.CoordY);
                key.SetValue("ProcessesListRefreshInterval", this.ProcessesListRefreshInterval);
                key.SetValue("ShowOnlyCurrentUserProcesses", this.ShowOnlyCurrentUserProcesses.ToString());
                key.SetValue("UseProxy", this.UseProxy.ToString());
                key.SetValue("PasswordedOptions", this.PasswordedOptions.ToString());
                key.SetValue("PricePerMegabyte", this.PricePerMegabyte.ToString(CultureInfo.InvariantCulture));
                key.SetValue("ProxiesList", this.ProxiesList.ToArray());
                key.SetValue("MonitoredApplicationsList", this.MonitoredApplicationsList.ToArray());
                key.SetValue("StatusBarColor", this.StatusBarColor.ToArgb());
                key.SetValue("StatusBarTextColor", this.StatusBarTextColor.ToArgb());
                key.SetValue("GridColor", this.GridColor.ToArgb());
                key.SetValue("GridTextColor", this.GridTextColor.ToArgb());
                key.SetValue("ShowInfo", (int)this.ShowInfo);
                key.SetValue("PasswordHash", this.PasswordHash);
            }
        }
    }
}
