using System;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal
{
    /// <summary>
    /// What a login hands back: the session to send with every call and where to send it.
    /// </summary>
    class ServerAccessInfo
    {
        public string SessionId { get; set; }

        /// <summary>
        /// The SOAP endpoint of the user's instance, for queries.
        /// </summary>
        public string ServerUrl { get; set; }

        /// <summary>
        /// Scheme and host of the instance, for the REST calls.
        /// </summary>
        public string InstanceUrl => new Uri(ServerUrl).GetLeftPart(UriPartial.Authority);
    }
}
