/*
 * Stores per-service CPU and memory samples in an in-memory SQLite table and serves them back
 * grouped by node and service for three time windows. UpdateMetrics writes each batch of raw
 * samples. InsertToHistogram then feeds the same samples into App.Metrics histograms and, on 5- or
 * 10-second boundaries, reads and resets those histograms to store their means as Min_15 and
 * Min_30 rows. GetMetricsByNodeId and GetAllMetrics query the table filtered by window type and
 * age. A background loop started in the constructor deletes rows older than their window every
 * minute until StopClearData cancels it. All operations share one named in-memory database, kept
 * alive by the connection the constructor opens.
 */
using Akka.Cluster;
using App.Metrics;
using App.Metrics.Counter;
using App.Metrics.Filtering;
using App.Metrics.Histogram;
using App.Metrics.Timer;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Akka.Routing;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using ServiceMonitor.Services;
using SharedMessages.Actors;
using SharedMessages.Metrics;

namespace ServiceMonitor
{
    public class SqliteMetricsStorageService : IMetricsStorageService
    {
        private readonly IMetrics _metrics;
        private readonly INodeDao _nodeDao;
        /// <summary>
        /// Mode=Memory with Cache=Shared makes every connection using this string see the same
        /// in-memory database named serviceMetrics. That database lasts only while at least one
        /// connection to it stays open.
        /// </summary>
        private const string ConnectionString = "Data Source=serviceMetrics;Mode=Memory;Cache=Shared";
        /// <summary>
        /// Held open for the object's lifetime so the in-memory database survives between the
        /// short-lived connections opened in other methods. CreateDatabase and ClearData also run
        /// their commands on it.
        /// </summary>
        private readonly SqliteConnection _con;
        /// <summary>
        /// Seconds between expected samples: Min_15 histograms are read on multiples of 5 seconds
        /// and Min_30 histograms on multiples of 10.
        /// </summary>
        private readonly int SamplingInterval = 5;
        /// <summary>
        /// Compared as text against the stored 'yyyy-MM-dd HH:mm:ss' strings, which match the text
        /// format SQLite's datetime() returns.
        /// </summary>
        private const string TimeSpan_Min_1_Filter = "TimeSpan >= datetime('now','-1 minutes')";
        private const string TimeSpan_Min_15_Filter = "TimeSpan >= datetime('now','-15 minutes')";
        private const string TimeSpan_Min_30_Filter = "TimeSpan >= datetime('now','-30 minutes')";
        /// <summary>
        /// Cancelled by StopClearData to end the ClearData loop.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public SqliteMetricsStorageService(IServiceProvider serviceProvider)
        {
            _metrics = serviceProvider.GetRequiredService<IMetrics>();
            _nodeDao = serviceProvider.GetRequiredService<INodeDao>();

            _con = new SqliteConnection(ConnectionString);

            // Failures to open the connection or create the table are only logged, so construction
            // does not throw from here.
            try
            {
                _con.Open();
                CreateDatabase();
            }
            catch (Exception e)
            {
                Log.Error(e, "Create SQLite database error");
            }

            // ClearData runs on its own long-running task. The returned task is not kept, so
            // StopClearData is the only way to end it.
            new TaskFactory().StartNew(ClearData, TaskCreationOptions.LongRunning | TaskCreationOptions.DenyChildAttach);
        }

        public void UpdateMetrics(MetricsData metricsData, MetricHistogramType metricsIntevalType)
        {
            // Each sample becomes one VALUES tuple whose parameter names carry its index. Two
            // samples give '($nodeId0, ...),($nodeId1, ...)' bound to 12 parameters, so the whole
            // batch is written by one INSERT.
            List<string> entryParams = new List<string>();
            List<SqliteParameter> entryValues = new List<SqliteParameter>();

            for (int i = 0; i < metricsData.ServicesMetricses.Count; i++)
            {
                var data = metricsData.ServicesMetricses[i];

                // All rows of a batch share the batch's MetricsId as node id. Null ids and null
                // service names are stored as empty strings.
                var nodeId = metricsData.MetricsId;
                // This text format compares the same way as SQLite datetime() strings, which the
                // time filters and ClearData rely on.
                var timeSpan = data.DateTime.ToString("yyyy-MM-dd HH:mm:ss");
                var cpuUsage = data.CpuUsage;
                var memUsage = data.MemUsage;
                var servicename = data.ServiceName;
                var metricsType = metricsIntevalType.ToString();
                entryParams.Add($"($nodeId{i}, $serviceName{i}, $timeSpan{i}, $cpuUsage{i}, $memUsage{i}, $metricsType{i})");
                entryValues.Add(new SqliteParameter($"$nodeId{i}", nodeId ?? string.Empty));
                entryValues.Add(new SqliteParameter($"$serviceName{i}", servicename ?? string.Empty));
                entryValues.Add(new SqliteParameter($"$timeSpan{i}", timeSpan));
                entryValues.Add(new SqliteParameter($"$cpuUsage{i}", cpuUsage));
                entryValues.Add(new SqliteParameter($"$memUsage{i}", memUsage));
                entryValues.Add(new SqliteParameter($"$metricsType{i}", metricsType));
            }

            // Callers must pass at least one sample: with an empty list the VALUES clause is empty
            // and the INSERT throws before any histogram work.
            using (SqliteConnection connection = new SqliteConnection(ConnectionString))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO serviceMetrics " +
                        "(NodeId,ServiceName,TimeSpan,CpuUsage,MemUsage,MetricsType) VALUES " +
                        string.Join(',', entryParams);
                    command.Parameters.AddRange(entryValues);
                    command.ExecuteNonQuery();

                    // Raw rows are tagged with the type passed in. These two calls add
                    // histogram-mean rows tagged Min_15 and Min_30 on the same connection.
                    // Exceptions raised while reading histograms are not caught here and reach the
                    // caller; only the final insert's errors are logged.
                    InsertToHistogram(connection, metricsData, MetricHistogramType.Min_15);
                    InsertToHistogram(connection, metricsData, MetricHistogramType.Min_30);

                }
            }

        }

        /// <summary>
        /// Returns node id, then service name, then samples for the node's rows of the given type
        /// inside that type's window. No matching rows gives an empty dictionary, and because of
        /// the NodeId filter the outer dictionary has at most one key.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>> GetMetricsByNodeId(MetricHistogramType metricsType, string nodeId)
        {
            using (SqliteConnection connection = new SqliteConnection(ConnectionString))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    string timeFilter = GetTimeSpanFilter(metricsType);

                    string filter = "Where MetricsType = $metricsType and "+ timeFilter + " and NodeId = $nodeId";

                    command.CommandText = "SELECT NodeId, ServiceName, TimeSpan, CpuUsage, MemUsage From serviceMetrics " + filter + " order by NodeId, ServiceName, TimeSpan";
                    command.Parameters.AddWithValue("$metricsType", metricsType.ToString());
                    command.Parameters.AddWithValue("$nodeId", nodeId);

                    Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>> metricsDict = new Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>>();
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var node = reader.GetString(0);
                            var service = reader.GetString(1);
                            var metrics = new ServiceMetricsItem(reader.GetDateTime(2), reader.GetDouble(3), reader.GetDouble(4));
                            // The node and service levels are created the first time each appears
                            // and appended to afterwards. Rows arrive sorted, so each list is in
                            // time order.
                            if (metricsDict.ContainsKey(node))
                            {
                                if (metricsDict[node].ContainsKey(service))
                                {
                                    metricsDict[node][service].Add(metrics);
                                }
                                else
                                {
                                    metricsDict[node][service] = new List<ServiceMetricsItem>() { metrics };
                                }
                            }
                            else
                            {
                                metricsDict[node] = new Dictionary<string, List<ServiceMetricsItem>>()
                                {
                                    {service , new List<ServiceMetricsItem>(){metrics}}
                                };
                            }
                        }
                    }
                    return metricsDict;
                }
            }
        }

        /// <summary>
        /// Reads only the per-node 'Total' rows of the given type inside its window and returns
        /// node id, then node name, then samples in time order.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>> GetAllMetrics(MetricHistogramType metricsType)
        {
            using (SqliteConnection connection = new SqliteConnection(ConnectionString))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    string timeFilter = GetTimeSpanFilter(metricsType);

                    string filter = "Where MetricsType = $metricsType and " + timeFilter + " and ServiceName = 'Total'";

                    command.CommandText = "SELECT NodeId, ServiceName, TimeSpan, CpuUsage, MemUsage From serviceMetrics " + filter + " order by NodeId, TimeSpan";
                    command.Parameters.AddWithValue("$metricsType", metricsType.ToString());

                    Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>> metricsDict = new Dictionary<string, Dictionary<string, List<ServiceMetricsItem>>>();
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var nodeId = reader.GetString(0);
                            // The display name is looked up through INodeDao for every row, so the
                            // inner dictionary normally has one key: the node's current name.
                            var node = _nodeDao.GetById(nodeId).Name;
                            var metrics = new ServiceMetricsItem(reader.GetDateTime(2), reader.GetDouble(3), reader.GetDouble(4));
                            if (metricsDict.ContainsKey(nodeId))
                            {
                                if (metricsDict[nodeId].ContainsKey(node))
                                {
                                    metricsDict[nodeId][node].Add(metrics);
                                }
                                else
                                {
                                    metricsDict[nodeId][node] = new List<ServiceMetricsItem>() { metrics };
                                }
                            }
                            else
                            {
                                metricsDict[nodeId] = new Dictionary<string, List<ServiceMetricsItem>>()
                                {
                                    {node , new List<ServiceMetricsItem>(){metrics}}
                                };
                            }
                        }
                    }
                    return metricsDict;
                }
            }
        }

        /// <summary>
        /// ClearData checks the token only between rounds, and its 60-second delay does not observe
        /// it, so the loop may keep running for up to a minute after this call.
        /// </summary>
        public void StopClearData()
        {
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// IF NOT EXISTS lets the command run against an already created table without error. It
        /// runs on the constructor's long-lived connection.
        /// </summary>
        private void CreateDatabase()
        {
            var command = _con.CreateCommand();
            command.CommandText =
                @"CREATE TABLE IF NOT EXISTS serviceMetrics(
						NodeId	TEXT,
						ServiceName	TEXT,
						TimeSpan	DATETIME,
						CpuUsage	DOUBLE,
						MemUsage	DOUBLE,
						MetricsType	TEXT
					)";
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// For each sample in the batch, first reads the histogram mean of the preceding samples
        /// when the timestamp allows it, then records the current sample. A sample therefore counts
        /// toward the next read, not toward the row written at its own timestamp.
        /// </summary>
        private void InsertToHistogram(System.Data.Common.DbConnection connection,
            MetricsData metricsData, MetricHistogramType metricsType)
        {
            List<ServiceMetrics> servicesMetricses = new List<ServiceMetrics>();

            for (int i = 0; i < metricsData.ServicesMetricses.Count; i++)
            {
                var data = metricsData.ServicesMetricses[i];

                // Min_15 uses 5 and Min_30 uses 10. A sample at 12:00:15 triggers a Min_15 read
                // (15 % 5 = 0) but no Min_30 read (15 % 10 = 5), while a sample at 12:00:20
                // triggers both.
                var deviation = metricsType == MetricHistogramType.Min_15 ? SamplingInterval : SamplingInterval * 2;

                if (data.DateTime.Second % deviation == 0)   //Make sure read right histogram data
                {
                    // Single throws unless the snapshot contains exactly one 'servicesMetrics'
                    // context, and that exception is not caught in this method.
                    var metricsContext = _metrics.Snapshot.Get(new MetricsFilter().WhereContext("servicesMetrics")).Contexts
                        .Single();
                    // Histograms are matched on tag values only, not on tag keys: the node id, the
                    // window type and the service name must all appear.
                    var histogramList = metricsContext.Histograms.Where(
                        (h) =>
                            h.Tags.Values.Contains(metricsData.MetricsId) &&
                            h.Tags.Values.Contains(metricsType.ToString()) &&
                            h.Tags.Values.Contains(data.ServiceName)).ToList();

                    // Without a histogram for this service there is nothing to read yet. The sample
                    // is still added to the histogram below.
                    if (histogramList.Count > 0)
                    {

                    Dictionary<string, SystemUsageMetricsRegistry.ServiceMetricsValue> serviceMetricsDict =
                        new Dictionary<string, SystemUsageMetricsRegistry.ServiceMetricsValue>();
                    histogramList.ForEach((h) =>
                    {
                        // Passing true resets the histogram after reading, so each mean covers
                        // only the samples recorded since the previous read for this window.
                        var histogram = h.ValueProvider.GetValue(true);
                        if (serviceMetricsDict.ContainsKey(data.ServiceName))
                        {
                            // Histograms whose name contains 'cpu' fill CpuUsage, and all others
                            // fill MemUsage. The dictionary only ever holds this sample's service,
                            // merging both histograms into one value.
                            if (h.Name.ToLower().Contains("cpu"))
                            {
                                serviceMetricsDict[data.ServiceName].CpuUsage = histogram.Mean;
                            }
                            else
                            {
                                serviceMetricsDict[data.ServiceName].MemUsage = histogram.Mean;
                            }
                        }
                        else
                        {
                            if (h.Name.ToLower().Contains("cpu"))
                            {
                                serviceMetricsDict[data.ServiceName] =
                                    new SystemUsageMetricsRegistry.ServiceMetricsValue(histogram.Mean, 0);
                            }
                            else
                            {
                                serviceMetricsDict[data.ServiceName] =
                                    new SystemUsageMetricsRegistry.ServiceMetricsValue(0, histogram.Mean);
                            }
                        }
                    });


                    if (serviceMetricsDict.ContainsKey(data.ServiceName))
                    {
                        // The row carries the current sample's timestamp together with the means
                        // of earlier samples.
                        ServiceMetrics serviceMetric = new ServiceMetrics(data.ServiceName, data.DateTime,
                            serviceMetricsDict[data.ServiceName].CpuUsage, serviceMetricsDict[data.ServiceName].MemUsage);
                        servicesMetricses.Add(serviceMetric);
                    }
                    }
                }

                // These tag values must match the ones searched for above; otherwise later reads
                // find no histogram.
                var tag = new MetricTags(new string[] { "nodeId", "servicename", "metricsType" }, new string[] { metricsData.MetricsId, data.ServiceName, metricsType.ToString() });
                // Histogram updates take whole numbers, so CPU is scaled by 1,000,000 to keep six
                // decimal places: 12.345678 becomes 12345678, and InsertMertricsRow divides it
                // back. Memory is truncated to a whole number.
                _metrics.Measure.Histogram.Update(SystemUsageMetricsRegistry.Histograms.CpuUsage, tag, (long)(data.CpuUsage * 1000000));
                _metrics.Measure.Histogram.Update(SystemUsageMetricsRegistry.Histograms.MemUsage, tag, (long)data.MemUsage);
            }

            // Insert failures are logged and dropped, so UpdateMetrics returns normally and the
            // raw rows it already wrote stay in place.
            if (servicesMetricses.Count > 0)
            {
                try
                {
                    InsertMertricsRow(connection, metricsData.MetricsId, servicesMetricses, metricsType);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Insert metrics histogram to SQLite error");
                }

            }

        }

        /// <summary>
        /// Builds the same batched INSERT as UpdateMetrics. Its only caller passes at least one
        /// entry.
        /// </summary>
        private void InsertMertricsRow(System.Data.Common.DbConnection connection,
            string nodeId, List<ServiceMetrics> servicesMetricses, MetricHistogramType metricsIntevalType)
        {
            List<string> entryParams = new List<string>();
            List<SqliteParameter> entryValues = new List<SqliteParameter>();

            foreach (var data in servicesMetricses)
            {
                // Taking the index before adding yields 0, 1, 2 and so on, so each parameter name
                // is unique within the command.
                var index = entryParams.Count;
                var timeSpan = data.DateTime.ToString("yyyy-MM-dd HH:mm:ss");
                // Undoes the 1,000,000 scaling applied when the CPU histogram was fed.
                var cpuUsage = data.CpuUsage / 1000000;
                var memUsage = data.MemUsage;
                var servicename = data.ServiceName;
                var metricsType = metricsIntevalType.ToString();
                entryParams.Add($"($nodeId{index}, $serviceName{index}, $timeSpan{index}, $cpuUsage{index}, $memUsage{index}, $metricsType{index})");
                entryValues.Add(new SqliteParameter($"$nodeId{index}", nodeId ?? string.Empty));
                entryValues.Add(new SqliteParameter($"$serviceName{index}", servicename ?? string.Empty));
                entryValues.Add(new SqliteParameter($"$timeSpan{index}", timeSpan));
                entryValues.Add(new SqliteParameter($"$cpuUsage{index}", cpuUsage));
                entryValues.Add(new SqliteParameter($"$memUsage{index}", memUsage));
                entryValues.Add(new SqliteParameter($"$metricsType{index}", metricsType));
            }

            using (var command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO serviceMetrics " +
                                      "(NodeId,ServiceName,TimeSpan,CpuUsage,MemUsage,MetricsType) VALUES " +
                                      string.Join(',', entryParams);
                command.Parameters.AddRange(entryValues.ToArray());
                command.ExecuteNonQuery();
            }


        }

        /// <summary>
        /// Only Min_1, Min_15 and Min_30 have a window; any other value gives an empty string.
        /// </summary>
        private static string GetTimeSpanFilter(MetricHistogramType metricsType)
        {
            switch (metricsType)
            {
                case MetricHistogramType.Min_1:
                    return TimeSpan_Min_1_Filter;
                case MetricHistogramType.Min_15:
                    return TimeSpan_Min_15_Filter;
                case MetricHistogramType.Min_30:
                    return TimeSpan_Min_30_Filter;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Every 60 seconds, deletes each type's rows older than its window: Min_1 after 1 minute,
        /// Min_15 after 15 and Min_30 after 30. Rows of any other type are never deleted. Errors
        /// are logged and the loop keeps going, so a connection that cannot be used logs an error
        /// every round.
        /// </summary>
        private async Task ClearData()
        {
            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // Uses the constructor's connection, which must stay open for the shared
                    // in-memory database to exist.
                    using (var command = _con.CreateCommand())
                    {
                        command.CommandText = "delete from serviceMetrics where TimeSpan < datetime('now','-1 minutes') and MetricsType='Min_1'";
                        command.ExecuteNonQuery();
                        command.CommandText = "delete from serviceMetrics where TimeSpan < datetime('now','-15 minutes') and MetricsType='Min_15'";
                        command.ExecuteNonQuery();
                        command.CommandText = "delete from serviceMetrics where TimeSpan < datetime('now','-30 minutes') and MetricsType='Min_30'";
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "Clear data error.");
                }

                await Task.Delay(60000);
            }
        }
    }
}
