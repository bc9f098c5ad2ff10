/*
 * Holds the address and credentials for reaching the data source service and saves only what
 * differs from the defaults. The default URI is the same string as DataSourceService.DefaultUrls.
 */
using System;

namespace ConfigMigration.Configuration.V50
{
    public class DataSourceProxy : IConfigNode
    {
        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(URI, DefaultURI) || (Auth != null && Auth.NeedSerialize(root));
        }

        const string DefaultURI = "http://localhost:51988";

        /// <summary>
        /// A default URI becomes null, and Auth is kept only when it is set and differs from its
        /// own defaults.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            return new DataSourceProxy() 
            { 
                URI = string.Equals(URI, DefaultURI) ? null : URI,
                Auth = Auth != null && Auth.NeedSerialize(root) ? (JavaDataSourceServiceAuth)Auth.Simplize(root) : null
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            return null;
        }

        [System.ComponentModel.DefaultValue(DefaultURI)]
        public string URI { get; set; } = DefaultURI;
        public JavaDataSourceServiceAuth Auth { get; set; } = new JavaDataSourceServiceAuth();
    }
}
