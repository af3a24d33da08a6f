// Stand-in for the Windows IP Helper API (iphlpapi.dll) wrapper IpHlpApidotnet,
// which no package registry serves: it reads the connection table that Linux
// keeps in /proc/net/tcp, tcp6, udp and udp6, and finds the owning process of
// each socket by its inode under /proc/<pid>/fd.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace IpHlpApidotnet
{
    public enum Protocol
    {
        TCP,
        UDP
    }

    public class TCPUDPConnection
    {
        public IPEndPoint Local;
        public IPEndPoint Remote;
        public int PID;
        public string ProcessName;
        public bool IsCurrentUser;
    }

    public static class TCPUDPConnections
    {
        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buf, int bufsiz);

        public static List<TCPUDPConnection> Read(Protocol protocol)
        {
            Dictionary<string, int> owners = SocketOwners();
            string uid = CurrentUid();
            List<TCPUDPConnection> list = new List<TCPUDPConnection>();
            string table = "/proc/net/" + protocol.ToString().ToLower();
            foreach (string file in new string[] { table, table + "6" })
            {
                if (!File.Exists(file))
                    continue;
                string[] lines = File.ReadAllLines(file);
                for (int i = 1; i < lines.Length; i++)
                {
                    // sl local_address rem_address st tx:rx tr:when retrnsmt uid timeout inode
                    string[] f = lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    int pid;
                    if (f.Length < 10 || !owners.TryGetValue(f[9], out pid))
                        continue;
                    TCPUDPConnection conn = new TCPUDPConnection();
                    conn.Local = ParseEndPoint(f[1]);
                    conn.Remote = ParseEndPoint(f[2]);
                    conn.PID = pid;
                    conn.ProcessName = ReadProcessName(pid);
                    conn.IsCurrentUser = f[7] == uid;
                    list.Add(conn);
                }
            }
            return list;
        }

        // "0100007F:1F90": the address as the kernel stores it, in 32-bit words of host order, and the port.
        private static IPEndPoint ParseEndPoint(string text)
        {
            string[] parts = text.Split(':');
            byte[] bytes = new byte[parts[0].Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(parts[0].Substring(i * 2, 2), NumberStyles.HexNumber);
            for (int word = 0; word < bytes.Length; word += 4)
                Array.Reverse(bytes, word, 4);
            IPAddress address = new IPAddress(bytes);
            if (address.IsIPv4MappedToIPv6)
                address = address.MapToIPv4();
            return new IPEndPoint(address, int.Parse(parts[1], NumberStyles.HexNumber));
        }

        private static Dictionary<string, int> SocketOwners()
        {
            Dictionary<string, int> owners = new Dictionary<string, int>();
            byte[] buf = new byte[256];
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid))
                    continue;
                try
                {
                    foreach (string fd in Directory.GetFiles(dir + "/fd"))
                    {
                        int n = readlink(fd, buf, buf.Length);
                        string target = n > 0 ? Encoding.ASCII.GetString(buf, 0, n) : "";
                        if (target.StartsWith("socket:["))
                            owners[target.Substring(8, target.Length - 9)] = pid;
                    }
                }
                catch (Exception)
                {
                    // the process has ended, or its descriptors are not ours to read
                }
            }
            return owners;
        }

        private static string ReadProcessName(int pid)
        {
            try
            {
                return File.ReadAllText("/proc/" + pid + "/comm").Trim();
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        private static string CurrentUid()
        {
            foreach (string line in File.ReadAllLines("/proc/self/status"))
                if (line.StartsWith("Uid:"))
                    return line.Split('\t')[1];
            return null;
        }
    }
}
