/*
 * Returns a machine serial. On Windows it is the first baseboard SerialNumber that WMI yields,
 * trimmed; elsewhere, or when WMI yields no board, it is the trimmed text of /etc/machine-id, or
 * the machine name when that file is absent.
 */
using System;
using System.IO;
using System.Management;

namespace InventoryPlus.Library
{
    /// <summary>
    /// The serial of this machine that a support registration is issued for.
    /// </summary>
    public static class RegisterInventoryPlus
    {
        public static string getSerial()
        {
            if (OperatingSystem.IsWindows())
            {
                using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
                {
                    foreach (ManagementObject board in searcher.Get())
                        return Convert.ToString(board["SerialNumber"]).Trim();
                }
            }
            return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
        }
    }
}
