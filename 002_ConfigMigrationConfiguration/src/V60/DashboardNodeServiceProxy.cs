using System;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Address the other services use to reach the dashboard node service.
    /// </summary>
    public class DashboardNodeServiceProxy : IConfigNode
    {
        [DefaultValue(DefaultURI)]
        public string URI { get; set; } = DefaultURI;

        public const string DefaultURI = @"http://localhost:52000";

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return this;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // The default comparison ignores case, so a differently cased default URI is still not
            // written.
            return !string.IsNullOrEmpty(this.URI) && !string.Equals(this.URI, DefaultURI, StringComparison.OrdinalIgnoreCase);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new DashboardNodeServiceProxy
            {
                URI = string.Equals(this.URI, DefaultURI, StringComparison.OrdinalIgnoreCase) ? null : this.URI
            };
        }
    }
}
