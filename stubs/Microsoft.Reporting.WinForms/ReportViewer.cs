// Stand-in for the WinForms report viewer (Microsoft.Reporting.WinForms.ReportViewer).
// A plain stand-in written for this project from its callers: a WinForms UserControl that
// holds a LocalReport. It draws no report and prints nothing.
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : UserControl
    {
        /// <summary>The report shown: its parameters and data sources.</summary>
        public LocalReport LocalReport { get; } = new LocalReport();

        /// <summary>Would render the report again; the stand-in has nothing to render.</summary>
        public void RefreshReport()
        {
        }

        /// <summary>Would show the print dialog and print; the stand-in prints nothing and answers Cancel.</summary>
        public DialogResult PrintDialog()
        {
            return DialogResult.Cancel;
        }
    }
}
