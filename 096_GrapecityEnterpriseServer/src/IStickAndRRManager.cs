/*
 * Declares a manager that keeps records by stick id, clears timed-out ones, and processes HTTP
 * requests against a plugin endpoint.
 */
using System;
using System.Net.Http;
using Microsoft.AspNetCore.Http;

namespace Grapecity.Enterprise.Server
{
    public interface IStickAndRRManager
    {
        StickRecord GetStickRecord(string stickId);
        bool HasRecord(string stickId);
        void CleanTimedout();
        void ProcessRequest(HttpContext ctx, HttpRequestMessage reqMsg, Grapecity.Enterprise.Server.Plugins.EndPoint realEndpoint, bool isReffered);
        TimeSpan TimeOut { get; set; }
    }
}
