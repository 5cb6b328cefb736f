// Stand-in for AutoUpdater.NET (AutoUpdaterDotNET.AutoUpdater), written for this project from its
// callers (AboutUSDlg.btnApply_Click, Utility.StartAutoUpdater). Start reads the update
// description at the address it is given, compares its version with the running program's and
// tells the user; only with registered support does it open the download page.
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        /// <summary>
        /// Reads the update description at appCast (an item with the newest version and the url
        /// to get it from) and tells the user whether that version is newer than the running one.
        /// Like the program's other paid features, the update itself is for registered support.
        /// </summary>
        public static void Start(string appCast, string appTitle, bool supportRegistered)
        {
            Version running = Assembly.GetEntryAssembly().GetName().Version;
            Version version;
            string url;
            try
            {
                using (var client = new HttpClient())
                {
                    XElement item = XDocument.Parse(client.GetStringAsync(appCast).GetAwaiter().GetResult()).Root;
                    version = new Version(item.Element("version").Value.Trim());
                    url = item.Element("url").Value.Trim();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("The update description could not be read from " + appCast + ":\n" + e.Message, appTitle);
                return;
            }
            string found = string.Format("A new version {0} of {1} is available at {2}.\nYou are running {3}.", version, appTitle, url, running);
            if (version <= running)
                MessageBox.Show(string.Format("{0} {1} is the newest version.", appTitle, running), appTitle);
            else if (!supportRegistered)
                MessageBox.Show(found + "\nPurchase support to update: register it from the About box.", appTitle);
            else if (MessageBox.Show(found + "\nOpen the download page now?", appTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
