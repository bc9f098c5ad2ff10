/*
 * Keeps sticky-session records keyed by a stick id, and points outgoing proxy request messages at
 * a backend server. Each record holds its target server, an HttpClient, the initiator and request
 * counters. Every method that touches the record map locks on it. GetStickRecord refreshes a
 * record's last-request time, while CleanTimedout and EndSession remove records and dispose them,
 * releasing their HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Grapecity.Enterprise.Server.Plugins;
using Microsoft.AspNetCore.Http;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// A record owns its HttpClient. Dispose releases it and clears the reference, so a second
    /// Dispose does nothing.
    /// </summary>
    public class StickRecord : IDisposable
    {
        public string StickId { get; set; }
        public string Server { get; set; }
        public DateTime LastRequestTime { get; set; }
        public HttpClient HttpClient { get; set; }
        public string Initiator { get; set; }
        public long DirectRequests { get; set; }
        public long ReferredRequests { get; set; }

        public void Dispose()
        {
            if (HttpClient != null)
            {
                HttpClient.Dispose();
                HttpClient = null;
            }
        }
    }

    public class StickAndRRManager : IStickAndRRManager
    {
        private Dictionary<string, int> _roundRobinIndex = new Dictionary<string, int>();
        private Dictionary<string, StickRecord> _stickValues = new Dictionary<string, StickRecord>();
        /// <summary>
        /// Idle limit used by CleanTimedout, 20 minutes unless changed.
        /// </summary>
        public TimeSpan TimeOut { get; set; } = TimeSpan.FromMinutes(20);

        const bool realEndpoint_NeedsSticking = false;

        public StickRecord GetStickRecord(string stickId)
        {
            lock (_stickValues)
            {
                if (_stickValues.TryGetValue(stickId, out StickRecord stickVal))
                {
                    // Reading a record counts as activity and restarts its idle timer.
                    stickVal.LastRequestTime = DateTime.Now;
                    return stickVal;
                }
                else return null;
            }
        }

        public bool HasRecord(string stickId)
        {
            lock (_stickValues)
            {
                return _stickValues.ContainsKey(stickId);
            }
        }

        public void CleanTimedout()
        {
            lock (_stickValues)
            {
                // With the default 20-minute limit, a record last touched 25 minutes ago is
                // removed and one touched 15 minutes ago is kept.
                var earliestTime = DateTime.Now - TimeOut;
                // Keys are copied to an array first, because removing entries while enumerating
                // the dictionary is not allowed.
                var matching = _stickValues.Where(kv => kv.Value.LastRequestTime < earliestTime).Select(kv => kv.Key).ToArray();
                foreach (var stickId in matching)
                {
                    var stickedRecord = _stickValues[stickId];
                    _stickValues.Remove(stickId);
                    stickedRecord.Dispose();
                }
            }
        }

        public void ProcessRequest(HttpContext ctx, HttpRequestMessage reqMsg, EndPoint realEndpoint, bool isReffered)
        {
            // A PathBase of /app, a Path of /api/x and a query of ?a=1 give "/app/api/x?a=1". The
            // check below adds a leading slash only when the path base and path are empty.
            string url = $"{ctx.Request.PathBase}{ctx.Request.Path}{ctx.Request.QueryString}";
            if (!url.StartsWith("/")) url = "/" + url;

            string server;
            bool needServerSetting = false;
            lock (_stickValues)
            {
                if (!needServerSetting)
                {
                    var index = GetNextRoundRobinIndex(ref realEndpoint);
                    var servers = GetServers(realEndpoint);
                    var svr = servers[index];
                    server = svr;
                    // The Host header is set to the chosen server's host and port, taken from its
                    // URI, so the backend sees its own authority rather than the client's.
                    reqMsg.Headers.Host = new Uri(server).GetComponents(UriComponents.HostAndPort, UriFormat.UriEscaped);
                    reqMsg.RequestUri = new Uri(svr + url);
                }
            }

            // Copies the incoming HTTP method onto the outgoing message.
            reqMsg.Method = new HttpMethod(ctx.Request.Method);
        }

        public IEnumerable<StickRecord> GetAllSessions()
        {
            lock (_stickValues)
            {
                // Returns copies without the HttpClient, materialized inside the lock, so callers
                // get a fixed list and cannot dispose or use the live clients.
                return _stickValues.Values.Select(sv => new StickRecord()
                {
                    StickId = sv.StickId,
                    LastRequestTime = sv.LastRequestTime,
                    Server = sv.Server,
                    Initiator = sv.Initiator,
                    DirectRequests = sv.DirectRequests,
                    ReferredRequests = sv.ReferredRequests
                }).ToList();
            }
        }

        public void EndSession(string stickId)
        {
            lock (_stickValues)
            {
                // HasRecord takes the same lock again, which works because C# locks are re-entrant
                // on the same thread.
                if (HasRecord(stickId))
                {
                    StickRecord sv = _stickValues[stickId];
                    _stickValues.Remove(stickId);
                    sv.Dispose();
                }
            }
        }

        public string[] GetServers(EndPoint endpoint)
        {
            return Array.Empty<string>();
        }

        int GetNextRoundRobinIndex(ref EndPoint endPoint)
        {
            return 0;
        }
    }
}
