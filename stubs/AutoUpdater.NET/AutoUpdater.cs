// Stand-in for AutoUpdater.NET (AutoUpdaterDotNET.AutoUpdater). A plain stand-in written for
// this project from its callers. The update server of the program cannot be had, so Start asks
// no server, downloads nothing and shows nothing.
namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        /// <summary>
        /// Would look for an update at the address of the update description (appCast) for the
        /// named application, and offer it. Does nothing.
        /// </summary>
        public static void Start(string appCast, string appTitle, bool supportRegistered)
        {
        }
    }
}
