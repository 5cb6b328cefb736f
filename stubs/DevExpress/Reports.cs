// Plain stand-in for the DevExpress reporting libraries (not served by any package registry
// here), written for InventoryPlus from how its code and XAML use them. It holds data and raises
// events; it draws nothing new and prints nothing: a report keeps its layout (as loaded, to save
// it unchanged) and its data source, the preview keeps the document it is given, and the
// designer shows nothing.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Controls;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraPrinting
{
    /// <summary>Which of the printer's own settings a report uses instead of its own.</summary>
    public class PrinterSettingsUsing
    {
        public bool UseMargins { get; set; }
        public bool UseLandscape { get; set; }
        public bool UsePaperKind { get; set; }
    }
}

namespace DevExpress.XtraReports.UI
{
    /// <summary>
    /// A report: its layout (the bytes LoadLayout read, written back by SaveLayout), DataSource
    /// and print settings. CreateDocument builds nothing; Print throws, as the stand-in cannot
    /// lay out or print a report.
    /// </summary>
    public class XtraReport : Component
    {
        private byte[] layout;

        public object DataSource { get; set; }

        public bool ShowPrintMarginsWarning { get; set; }

        public PrinterSettingsUsing DefaultPrinterSettingsUsing { get; } = new PrinterSettingsUsing();

        /// <summary>Reads the layout (a REPX file) from the stream's current position to its end; no stream is no layout.</summary>
        public void LoadLayout(Stream stream)
        {
            if (stream == null)
            {
                return;
            }
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                layout = copy.ToArray();
            }
        }

        /// <summary>Writes the layout last loaded (nothing for a report that loaded none).</summary>
        public void SaveLayout(Stream stream)
        {
            if (layout != null)
            {
                stream.Write(layout, 0, layout.Length);
            }
        }

        public void CreateDocument()
        {
        }

        public void CreateDocument(bool buildPagesInBackground)
        {
        }

        /// <summary>Not available in the stand-in: throws NotSupportedException.</summary>
        public void Print(string printerName)
        {
            throw new NotSupportedException("The DevExpress stand-in cannot print reports.");
        }
    }
}

namespace DevExpress.Xpf.Reports.UserDesigner
{
    /// <summary>The report designer; it shows no designer.</summary>
    public class ReportDesigner : Control
    {
        public void OpenDocument(XtraReport report)
        {
        }
    }
}

namespace DevExpress.Xpf.Printing
{
    /// <summary>The document preview: keeps its DocumentSource (a report or a grid view); it shows no pages.</summary>
    public class DocumentPreviewControl : Control
    {
        public object DocumentSource { get; set; }
    }
}
