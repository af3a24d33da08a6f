/*
 * Keeps application entries sorted by process name, ignoring case, and raises events so a view can
 * mirror the order. An entry that lands at the end raises ItemAdded; one placed before an existing
 * entry raises ItemInserted with its position. ItemChanged reports the entry's current index. The
 * total bytes and costs are summed on each read.
 */
using System;
using System.Collections.Generic;

namespace AppTrafficMonitor
{
    public class MonitoredApplications
    {
        public delegate void ItemAddedEvent(object sender, AppTCPUDPConnection item);
        public delegate void ItemInsertedEvent(object sender, AppTCPUDPConnection item, int Position);
        public delegate void ItemChangedEvent(object sender, AppTCPUDPConnection item, int Position);

        public event ItemAddedEvent ItemAdded;
        public event ItemInsertedEvent ItemInserted;
        public event ItemChangedEvent ItemChanged;

        private readonly List<AppTCPUDPConnection> items = new List<AppTCPUDPConnection>();

        public int Count
        {
            get { return this.items.Count; }
        }

        public AppTCPUDPConnection this[int index]
        {
            get { return this.items[index]; }
        }

        public AppTCPUDPConnection this[string ProcessName]
        {
            // Returns the first entry whose name matches ignoring case, or null if there is none.
            get { return this.items.Find(delegate(AppTCPUDPConnection item) { return String.Equals(item.ProcessName, ProcessName, StringComparison.OrdinalIgnoreCase); }); }
        }

        public double Downloaded
        {
            get
            {
                double sum = 0;
                foreach (AppTCPUDPConnection item in this.items)
                    sum += item.DownloadedReal;
                return sum;
            }
        }

        public double DownloadedCosts
        {
            get
            {
                double sum = 0;
                foreach (AppTCPUDPConnection item in this.items)
                    sum += item.DownloadedCosts;
                return sum;
            }
        }

        public void Add(AppTCPUDPConnection item)
        {
            // With [chrome, svchost], adding "Firefox" finds svchost at 1 as the first greater
            // name, so the entry is inserted at 1. Adding "zoom" finds nothing (-1) and is
            // appended. An equal name goes after the existing one, because duplicates are not
            // checked here.
            int position = this.items.FindIndex(delegate(AppTCPUDPConnection other) { return String.Compare(other.ProcessName, item.ProcessName, StringComparison.OrdinalIgnoreCase) > 0; });
            if (position == -1)
            {
                this.items.Add(item);
                if (this.ItemAdded != null)
                    this.ItemAdded(this, item);
            }
            else
            {
                this.items.Insert(position, item);
                if (this.ItemInserted != null)
                    this.ItemInserted(this, item, position);
            }
        }

        internal void OnItemChanged(AppTCPUDPConnection item)
        {
            if (this.ItemChanged != null)
                this.ItemChanged(this, item, this.items.IndexOf(item));
        }
    }
}
