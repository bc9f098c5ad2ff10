/*
 * Hosting modes for the service: in process, out of process, or proxy.
 */
namespace Grapecity.Enterprise.Scheduler.Configuration;

public enum ServiceMode
{
    InProcess,
    OutProcess,
    Proxy
}
