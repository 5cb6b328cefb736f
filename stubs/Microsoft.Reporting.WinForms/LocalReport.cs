// Stand-in for the report viewer's local report (Microsoft.Reporting.WinForms.LocalReport,
// ReportDataSource, ReportDataSourceCollection, ReportParameter, SubreportProcessingEventArgs).
// A plain stand-in written for this project from its callers: it keeps the parameters and data
// sources that the program hands it; report definitions are not read, nothing is rendered, so
// SubreportProcessing is never raised.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.Reporting.WinForms
{
    public class LocalReport
    {
        private readonly Dictionary<string, ReportParameter> _parameters = new Dictionary<string, ReportParameter>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Would be raised for each subreport while rendering, to ask for its data (never, here).</summary>
#pragma warning disable CS0067
        public event SubreportProcessingEventHandler SubreportProcessing;
#pragma warning restore CS0067

        /// <summary>The data sets of the report, by name.</summary>
        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        /// <summary>Would read the report definition (RDLC); the stand-in renders nothing, so it is not read.</summary>
        public void LoadReportDefinition(Stream definition)
        {
        }

        /// <summary>Would read the definition of the named subreport; not read, as above.</summary>
        public void LoadSubreportDefinition(string reportName, Stream definition)
        {
        }

        /// <summary>Keeps the parameter values (a parameter given again replaces the earlier value).</summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter parameter in parameters)
                _parameters[parameter.Name] = parameter;
        }

        /// <summary>Would process the report again; the stand-in has nothing to process.</summary>
        public void Refresh()
        {
        }
    }

    /// <summary>A named data set of a report: a list of objects (or anything the report can read).</summary>
    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    /// <summary>A named report parameter and its values.</summary>
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; }

        public IList<string> Values { get; }
    }

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    /// <summary>A subreport being rendered: its parameters, and the data sources the handler fills.</summary>
    public class SubreportProcessingEventArgs : EventArgs
    {
        public IList<ReportParameter> Parameters { get; } = new List<ReportParameter>();

        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();
    }
}
