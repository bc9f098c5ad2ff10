// Stand-in for GrapeCity.ActiveReports.Rendering and Core.Rendering.Data (the maker's reporting
// engine): a report run's configuration and data. The data sets' queries run through the
// configured data providers; laying the report out (the rendering tree) is the engine's work and
// is not rebuilt: the "rendered" report carries the data sets' rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.BI.Data.DataProviders;

namespace GrapeCity.ActiveReports.Rendering
{
    /// <summary>
    /// Credentials for a data source of a report.
    /// </summary>
    public delegate LoginPasswordCredentials CredentialsResolver(DataSource dataSource, string reportName = null);

    public class DataTreeBuilderConfig
    {
        public DataProvidersFactory DataProviders { get; set; }

        public CredentialsResolver ResolveCredentials { get; set; }

        public bool PrefetchData { get; set; }
    }

    /// <summary>
    /// What a custom-context entry ("Code", "UserContext") is computed from.
    /// </summary>
    public class CustomContextArgs
    {
        public CustomContextArgs(Report report, GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters parameters)
        {
            Report = report;
            Parameters = parameters;
        }

        public Report Report { get; }

        public GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Parameters Parameters { get; }
    }

    public class DataBuilderException : Exception
    {
        public enum ErrorCodes
        {
            Unknown,
            NoDataSet,
            SubreportNotDefined
        }

        public DataBuilderException(ErrorCodes errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ErrorCodes ErrorCode { get; }
    }

    /// <summary>
    /// A report definition with the locator its resources are read through.
    /// </summary>
    public class ReportStore
    {
        public ReportStore(Report report, ResourceLocator resourceLocator)
        {
            Report = report;
            ResourceLocator = resourceLocator;
        }

        public Report Report { get; }

        public ResourceLocator ResourceLocator { get; }
    }

    /// <summary>
    /// A report ready to run: its run-time parameters.
    /// </summary>
    public class ReportProcessor
    {
        public ReportProcessor(Report report, ResourceLocator resourceLocator, DataTreeBuilderConfig config, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext, object interactivity, object services = null)
        {
            Parameters = new GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParametersManager(report, config).Parameters;
        }

        public GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ParameterCollection Parameters { get; }
    }

    public class ServiceContainer : System.ComponentModel.Design.ServiceContainer
    {
    }

    public class RenderingTreeBuilderConfig
    {
        public IServiceProvider Services { get; set; }
    }

    public class RenderingTreeBuilder
    {
        private readonly RenderingTreeBuilderConfig _config;

        public RenderingTreeBuilder(RenderingTreeBuilderConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// The engine lays the report out here; the stand-in gives a report that carries its
        /// data sets' rows only (what the data exports write).
        /// </summary>
        public IReport BuildReport(ReportStore store, ReportDataSnapshot snapshot, DataParameter[] parameters, object pageSettings, ActionKey[] interactivity, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext)
        {
            return new DataReport(store.Report, (snapshot?.ReportDataDefinition as IReadOnlyList<DataSetResult>) ?? Array.Empty<DataSetResult>());
        }
    }

    /// <summary>
    /// The rows one data set's query returned.
    /// </summary>
    public sealed class DataSetResult
    {
        public DataSetResult(string name, IReadOnlyList<string> columns, IReadOnlyList<object[]> rows)
        {
            Name = name;
            Columns = columns;
            Rows = rows;
        }

        public string Name { get; }

        public IReadOnlyList<string> Columns { get; }

        public IReadOnlyList<object[]> Rows { get; }

        /// <summary>
        /// The index of a column by its name (case-insensitive).
        /// </summary>
        internal int Column(string name)
        {
            for (var i = 0; i < Columns.Count; i++)
            {
                if (string.Equals(Columns[i], name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            throw new DataBuilderException(DataBuilderException.ErrorCodes.Unknown, $"Data set '{Name}' has no field '{name}'.");
        }
    }

    /// <summary>
    /// A report as the stand-in "renders" it: its definition and its data sets' rows.
    /// </summary>
    public sealed class DataReport : IReport
    {
        public DataReport(Report definition, IReadOnlyList<DataSetResult> dataSets)
        {
            Definition = definition;
            DataSets = dataSets;
        }

        public Report Definition { get; }

        public IReadOnlyList<DataSetResult> DataSets { get; }

        public ReportBody Body { get; } = new ReportBody();

        public EvaluationBannerSettings EvaluationBanner { get; private set; }

        public void SetCustomEvaluationBanner(EvaluationBannerSettings settings)
        {
            EvaluationBanner = settings;
        }
    }

    /// <summary>
    /// The interactive state (toggles, sorting) requested for a run.
    /// </summary>
    public class InteractiveStateStore
    {
        private readonly List<ActionKey> _actions = new List<ActionKey>();

        public IReadOnlyList<ActionKey> SortStates => _actions;

        public void ApplyMany(ReportStore store, IEnumerable<ActionKey> actions)
        {
            _actions.AddRange(actions);
        }
    }
}

namespace GrapeCity.ActiveReports.Core.Rendering.Interactivity
{
    /// <summary>
    /// The key of an interactive action, as the viewer sends it.
    /// </summary>
    public readonly struct ActionKey
    {
        private readonly string _key;

        private ActionKey(string key)
        {
            _key = key;
        }

        public static explicit operator ActionKey(string key) => new ActionKey(key);

        public override string ToString() => _key;
    }
}

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    using GrapeCity.ActiveReports.Rendering;

    public class DataParameter
    {
        public DataParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class ReportParameterInfo<T>
    {
        public T Value { get; set; }
    }

    public class ReportDataSnapshot
    {
        public ReportDataSnapshot(object reportDataDefinition, object aggregateTree, object resultTree)
        {
            ReportDataDefinition = reportDataDefinition;
            AggregateTree = aggregateTree;
            ResultTree = resultTree;
        }

        public object ReportDataDefinition { get; }

        public object AggregateTree { get; }

        public object ResultTree { get; }
    }

    public static class DataTreeBuilder
    {
        public static object BuildQuery(ReportStore store)
        {
            return store;
        }

        /// <summary>
        /// Runs each data set's query through the data provider the configuration names for its
        /// data source (connection string, adapter, credentials as the configuration says), with
        /// query parameters taken from constants or the report's parameters (=Parameters!Name.Value).
        /// </summary>
        public static ReportDataSnapshot BuildData(ReportStore store, CancellationToken cancel, object query, DataTreeBuilderConfig config, DataParameter[] parameters, IReadOnlyList<ActionKey> sortStates, object pageSettings, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext)
        {
            var report = store.Report;
            var results = new List<DataSetResult>();
            foreach (var dataSet in report.DataSets)
            {
                results.Add(RunDataSet(report, dataSet, config, parameters, cancel));
            }
            return new ReportDataSnapshot(results, null, null);
        }

        /// <summary>
        /// Runs one data set's query (as BuildData does for each) and gives its rows.
        /// </summary>
        internal static DataSetResult RunDataSet(Report report, DataSet dataSet, DataTreeBuilderConfig config, DataParameter[] parameters, CancellationToken cancel)
        {
            cancel.ThrowIfCancellationRequested();
            var dataSource = report.DataSources.FirstOrDefault(d => string.Equals(d.Name, dataSet.Query.DataSourceName, StringComparison.OrdinalIgnoreCase))
                ?? throw new DataBuilderException(DataBuilderException.ErrorCodes.NoDataSet, $"Data source '{dataSet.Query.DataSourceName}' of data set '{dataSet.Name}' is not defined.");
            var provider = dataSource.ConnectionProperties.DataProvider;
            var factory = config.DataProviders?.GetFactory(provider)
                ?? throw new DataBuilderException(DataBuilderException.ErrorCodes.Unknown, $"Data provider '{provider}' is not available.");
            var adapter = config.DataProviders.GetAdapter(provider);
            using var connection = factory.CreateConnection();
            var connectionString = dataSource.ConnectionProperties.ConnectString.EvalConstString();
            if (adapter != null && adapter.IsSetConnectionStringSupported)
                adapter.SetConnectionString(connection, connectionString);
            else
                connection.ConnectionString = connectionString;
            var credentials = config.ResolveCredentials?.Invoke(dataSource, report.Name);
            if (adapter != null && adapter.IsCredentialsSupported && !string.IsNullOrEmpty(credentials?.Login))
                adapter.SetCredentials(connection, credentials.Login, credentials.Password);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = dataSet.Query.CommandText.EvalConstString();
            foreach (var queryParameter in dataSet.Query.QueryParameters)
            {
                var p = command.CreateParameter();
                p.ParameterName = queryParameter.Name;
                p.Value = ParameterValue(queryParameter.Value, parameters) ?? DBNull.Value;
                command.Parameters.Add(p);
            }
            using var reader = command.ExecuteReader();
            var columns = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
            var rows = new List<object[]>();
            while (reader.Read())
            {
                cancel.ThrowIfCancellationRequested();
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
            }
            return new DataSetResult(dataSet.Name, columns, rows);
        }

        private static object ParameterValue(ExpressionInfo expression, DataParameter[] parameters)
        {
            var match = System.Text.RegularExpressions.Regex.Match(expression?.Expression ?? string.Empty, @"^=\s*Parameters!(\w+)\.Value\s*$");
            if (match.Success)
            {
                var value = parameters?.FirstOrDefault(p => p.Name == match.Groups[1].Value)?.Value;
                // A multi-value parameter is passed as an array of its values' own type.
                if (value is object[] values && values.Length > 0 && values.All(v => v != null && v.GetType() == values[0].GetType()))
                {
                    var typed = Array.CreateInstance(values[0].GetType(), values.Length);
                    Array.Copy(values, typed, values.Length);
                    return typed;
                }
                return value;
            }
            return expression?.EvalConst();
        }

        public static object CreateSnapshotEvaluationContext(Report report, DataParameter[] parameters, ResourceLocator resourceLocator, object services, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext)
        {
            return parameters;
        }

        /// <summary>
        /// One list per data set, one group per row.
        /// </summary>
        public static object RebuildResultTree(ReportDataSnapshot data, ReportStore store, object context, DataParameter[] parameters, IReadOnlyList<ActionKey> sortStates, object pageSettings)
        {
            var snapshot = new GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Snapshot();
            foreach (var dataSet in (data.ReportDataDefinition as IReadOnlyList<DataSetResult>) ?? Array.Empty<DataSetResult>())
            {
                var list = new GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.List();
                foreach (var row in dataSet.Rows)
                {
                    list.Groups.Add(new GrapeCity.Enterprise.Data.DataEngine.DataTree<object>.Scope { Values = row });
                }
                snapshot.Data.Regions.Add(list);
            }
            return snapshot;
        }
    }
}
