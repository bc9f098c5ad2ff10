// Copy of Grapecity.Enterprise.MonetDb.Cluster.Common.Tools.ConcurrentDiagnostic (013) in the scheduler namespace.
using Akka.Event;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Scheduler.Common.Tools;

internal class ConcurrentDiagnostic : IDisposable
{
    private bool disposedValue;
    
    public ConcurrentDiagnostic(ILogger logger,string region)
    {
       
    }

    public ConcurrentDiagnostic(ILoggingAdapter loggingAdapter,string region)
    {
           
    }
   
    /// <summary>
    /// Repeat calls are no-ops because disposedValue is set on the first call.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // 不要更改此代码。请将清理代码放入“Dispose(bool disposing)”方法中
        Dispose(disposing: true);
        // Suppresses finalization so a derived finalizer does not run after explicit disposal.
        GC.SuppressFinalize(this);
    }
}
