/*
 * Collects progress events in memory, keyed by entity, and writes them as one text report on
 * Dispose. Every logger from CreateLogger appends to the same dictionary owned by the provider.
 * Dispose formats each entity's events, with their state entries, and writes the whole report to
 * one file.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing
{
    internal class DebugProgressLoggerProvider : IProgressLoggerProvider
    {
        /// <summary>
        /// Shared by all loggers this provider creates; each entity's events keep their arrival
        /// order.
        /// </summary>
        private Dictionary<IEntity, List<(Progress progress, Dictionary<string, object>? state)>> _logs;

        public DebugProgressLoggerProvider()
        {
            _logs = new Dictionary<IEntity, List<(Progress progress, Dictionary<string, object>? state)>>();
        }

        public IProgressLogger CreateLogger()
        {
            return new DebugProgressLogger(_logs);
        }

        public void Dispose()
        {
            var sb = new StringBuilder();
            foreach (var log in _logs)
            {
                sb.AppendLine("==========================================");
                sb.Append($"entity: {log.Key.Name}")
                    .AppendLine($" ID: {log.Key.Id}");
                // One block per entity: a separator, the name and Id, then each progress value
                // followed by its state pairs.
                foreach ((var p, var s) in log.Value)
                {
                    sb.AppendLine($"progress: {p}: ");
                    if (s != null)
                    {
                        foreach (var key in s.Keys)
                        {
                            var value = s[key];
                            sb.Append(key?.ToString()).Append("=").AppendLine(FormatValue(value));
                        }
                    }
                }
            }

            // Relative path, so the file lands in the process's current directory and is
            // overwritten on each Dispose.
            File.WriteAllText("debug.log", sb.ToString());
        }

        private static string FormatValue(object? value)
        {
            // Null and DBNull get fixed labels; other values use ToString when
            // ConvertUtil.HasToString reports true for their type, and JSON otherwise.
            if (value == null) return "null";
            if (value == DBNull.Value) return "DBNull";

            return ConvertUtil.HasToString(value.GetType()) ? value.ToString() : JsonConvert.SerializeObject(value);
        }

        private class DebugProgressLogger : IProgressLogger
        {
            private readonly Dictionary<IEntity, List<(Progress progress, Dictionary<string, object>? state)>> _logs;

            public DebugProgressLogger(Dictionary<IEntity, List<(Progress progress, Dictionary<string, object>? state)>> logs)
            {
                _logs = logs;
            }

            public void LogFail(string modelDocId, IEntity entity, Exception exception)
            {
                // The failure is stored as a Failed entry with the exception under "exception";
                // modelDocId is not recorded by any method here.
                AddLog(entity, Progress.Failed, new Dictionary<string, object>
                {
                    ["exception"] = exception
                });
            }

            public void LogProgress(string modelDocId, IEntity entity, Progress progress, Dictionary<string, object>? state = null)
            {
                AddLog(entity, progress, state);
            }

            public void LogSuccess(string modelDocId, IEntity entity, long rowCount)
            {
                // Success becomes a Succeeded entry carrying the row count under "rowCount".
                AddLog(entity, Progress.Succeeded, new Dictionary<string, object>
                {
                    ["rowCount"] = rowCount
                });
            }

            private void AddLog(IEntity entity, Progress progress, Dictionary<string, object>? state)
            {
                // The first event for an entity creates its list; lookup relies on the
                // dictionary's equality for IEntity keys.
                if (!_logs.TryGetValue(entity, out var logs))
                {
                    logs = new List<(Progress progress, Dictionary<string, object>? state)>();
                    _logs.Add(entity, logs);
                }

                logs.Add((progress, state));
            }
        }
    }
}
