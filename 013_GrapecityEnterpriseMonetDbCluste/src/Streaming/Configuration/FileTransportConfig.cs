/*
 * Options for file transport; ConcurrencyLevel defaults to 16 and may be set to null.
 */
namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming.Configuration
{
    public class FileTransportConfig
    {
        public int? ConcurrencyLevel { get; set; } = 16;
    }
}
