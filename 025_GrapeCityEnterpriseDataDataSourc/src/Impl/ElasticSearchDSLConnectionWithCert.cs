using Elasticsearch.Net;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Impl
{
    /// <summary>
    /// The HTTP connection the client sends its requests through; certificates (server validation,
    /// client certificates) are handled as the connection settings give them.
    /// </summary>
    internal sealed class ElasticSearchDSLConnectionWithCert : HttpConnection
    {
    }
}
