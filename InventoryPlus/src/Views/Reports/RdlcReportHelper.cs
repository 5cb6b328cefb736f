using System.IO;

namespace InventoryPlus.Views.Reports
{
    /// <summary>
    /// Prepares a report definition for the report viewer before it is loaded.
    /// </summary>
    public static class RdlcReportHelper
    {
        /// <summary>
        /// The report layouts are not part of this source and the viewer renders none, so the
        /// definition is handed on as it is.
        /// </summary>
        public static Stream TranslateReport(Stream reportDefinition)
        {
            return reportDefinition;
        }
    }
}
