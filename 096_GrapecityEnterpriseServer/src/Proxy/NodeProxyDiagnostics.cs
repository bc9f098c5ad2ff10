/*
 * Times one proxied websocket request: the constructor starts a stopwatch and logs a debug start
 * line, and disposing stops it and logs the elapsed milliseconds, so a using block around the
 * proxying brackets the measurement.
 */
using Serilog;
using System;
using System.Diagnostics;

namespace Grapecity.Enterprise.Server.Proxy
{
    class NodeProxyDiagnostics:IDisposable
    {
		#region Private members
		private bool disposedValue;
        private readonly ILogger _logger;
        private Stopwatch _sw;
        #endregion
        public NodeProxyDiagnostics()
        {
            _logger = Serilog.Log.ForContext<NodeProxyDiagnostics>();
            _sw = Stopwatch.StartNew();
            _logger.Debug("[SpaProxyDiagnostics] Start proxying websocket request");
        }

        /// <summary>
        /// The disposedValue guard means a second Dispose call logs nothing; with disposing false,
        /// the stopwatch is dropped without logging.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _sw.Stop();
                    _logger.Debug("[SpaProxyDiagnostics] End proxying websocket request, which takes {ms} milliseconds",_sw.ElapsedMilliseconds);
                }
                _sw = null!;
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // 不要更改此代码। 请将清理代码放入“Dispose(bool disposing)”方法中
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
