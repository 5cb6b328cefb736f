// Stand-in for the report viewer's local report (Microsoft.Reporting.WinForms.LocalReport,
// ReportDataSource, ReportDataSourceCollection, ReportParameter, SubreportProcessingEventArgs).
// A plain stand-in written for this project from its callers: it keeps the report definition,
// subreport definitions, parameters and data sources that the program hands it; nothing is
// rendered, so SubreportProcessing is never raised.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.Reporting.WinForms
{
    public class LocalReport
    {
        private readonly ReportDataSourceCollection _dataSources = new ReportDataSourceCollection();
        private readonly Dictionary<string, string> _subreportDefinitions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ReportParameter> _parameters = new Dictionary<string, ReportParameter>(StringComparer.OrdinalIgnoreCase);
        private string _reportDefinition;

        /// <summary>Would be raised for each subreport while rendering, to ask for its data (never, here).</summary>
#pragma warning disable CS0067
        public event SubreportProcessingEventHandler SubreportProcessing;
#pragma warning restore CS0067

        /// <summary>The data sets of the report, by name.</summary>
        public ReportDataSourceCollection DataSources
        {
            get { return _dataSources; }
        }

        /// <summary>Keeps the report definition (RDLC) read from the stream. A null stream leaves none.</summary>
        public void LoadReportDefinition(Stream definition)
        {
            _reportDefinition = ReadDefinition(definition);
        }

        /// <summary>Keeps the definition of the subreport of the given name.</summary>
        public void LoadSubreportDefinition(string reportName, Stream definition)
        {
            if (reportName == null)
                throw new ArgumentNullException(nameof(reportName));
            _subreportDefinitions[reportName] = ReadDefinition(definition);
        }

        /// <summary>Keeps the parameter values (a parameter given again replaces the earlier value).</summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));
            foreach (ReportParameter parameter in parameters)
            {
                if (parameter == null || parameter.Name == null)
                    throw new ArgumentException("A report parameter has no name.", nameof(parameters));
                _parameters[parameter.Name] = parameter;
            }
        }

        /// <summary>Would process the report again; the stand-in has nothing to process.</summary>
        public void Refresh()
        {
        }

        private static string ReadDefinition(Stream definition)
        {
            if (definition == null)
                return null;
            using (var reader = new StreamReader(definition))
                return reader.ReadToEnd();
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

        public string Name { get; set; }

        public object Value { get; set; }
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

        public string Name { get; set; }

        public IList<string> Values { get; private set; }
    }

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    /// <summary>A subreport being rendered: its parameters, and the data sources the handler fills.</summary>
    public class SubreportProcessingEventArgs : EventArgs
    {
        public SubreportProcessingEventArgs(IList<ReportParameter> parameters)
        {
            Parameters = new ReadOnlyCollection<ReportParameter>(parameters ?? new List<ReportParameter>());
            DataSources = new ReportDataSourceCollection();
        }

        public IList<ReportParameter> Parameters { get; private set; }

        public ReportDataSourceCollection DataSources { get; private set; }
    }
}
