/*
 * Keeps a static registry of ILoadSource loaders and picks the one able to load a given connection
 * string. Loaders live in two stores: an ordered list, seeded with built-in loaders, where new
 * entries go to the front, and a Hashtable of keyed registrations stamped with their registration
 * time. GetLoader tries the keyed loaders newest first and returns the stored instance. Otherwise
 * it takes the first matching list loader and returns a clone of it. SourceLoaderBase reads
 * connection strings with DbConnectionStringBuilder, and the built-in loaders serve either a local
 * file named by URI or text held inline under EmbeddedData.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Serilog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;


namespace GrapeCity.Enterprise.Data.DataSource.Extension
{
    public class SourceLoaderProvider
    {
        private static ILogger Logger = Serilog.Log.ForContext<SourceLoaderProvider>();

        /// <summary>
        /// List order sets priority: a URI that names an existing file is claimed by
        /// LocalFileLoader before EmbeddedData is even looked at.
        /// </summary>
        static SourceLoaderProvider()
        {
            _loadersList = new List<ILoadSource>();
            _loadersList.AddRange(new ILoadSource[] { new LocalFileLoader(), new EmbeddedSourceLoader(), new NetSourceLoader() });
            _loadersKeyTable = new Hashtable();
        }

        public static void Register(ILoadSource loader)
        {
            if (loader == null)
            {
                throw new GcException(GcErrorCode.EmptySourceLoader);
            }

            // Inserting at index 0 makes the newest loader take precedence over earlier
            // registrations and the built-ins.
            _loadersList.Insert(0, loader);

            Logger?.Debug("SourceLoader " + loader.GetType().Name + " registered.");
        }

        public static void Register(string key, ILoadSource loader)
        {
            // The key is checked before the loader, so a duplicate key with a null loader reports
            // the duplicate.
            if (_loadersKeyTable.ContainsKey(key))
            {
                throw new GcException(GcErrorCode.SourceLoaderKeyAlreadyRegistered).AddInfo("SourceLoaderKey", key ?? string.Empty);
            }

            if (loader == null)
            {
                throw new GcException(GcErrorCode.EmptySourceLoader);
            }

            // RegistedDate is what GetLoader sorts on to prefer the most recent keyed
            // registration.
            _loadersKeyTable.Add(key, new LoadSourceTableItem { ILoadSource = loader, RegistedDate = DateTime.Now, Key = key });
            Logger?.Debug("SourceLoader " + loader.GetType().Name + " registered.");
        }

        public static void Deregister(ILoadSource loader)
        {
            if (loader == null)
            {
                throw new GcException(GcErrorCode.DeregisterEmptySourceLoader);
            }

            var deregisterType = loader.GetType();

            // Removes every list entry of the same runtime type, not just this instance, including
            // a built-in of that type; keyed registrations are untouched.
            _loadersList.RemoveAll((s) => s.GetType() == deregisterType);
            Logger?.Debug("SourceLoader " + loader.GetType().Name + " unregistered.");
        }

        public static void Deregister(string key)
        {
            if (!_loadersKeyTable.ContainsKey(key))
            {
                throw new GcException(GcErrorCode.SourceLoaderKeyNotFound).AddInfo("SourceLoaderKey", key ?? string.Empty);
            }

            _loadersKeyTable.Remove(key);
            Logger?.Debug("SourceLoader unregistered by key '" + key + "'.");
        }

        public static ILoadSource GetLoader(string connectionString)
        {
            // Each keyed loader receives its own key in CouldLoad, so it can match on that key.
            // The stored instance is returned shared, not cloned.
            var loaders = _loadersKeyTable.Values.OfType<LoadSourceTableItem>()
                .OrderByDescending(s => s.RegistedDate)
                .FirstOrDefault(s => s.ILoadSource.CouldLoad(connectionString, s.Key))?.ILoadSource;

            if (loaders != null)
            {
                return loaders;
            }

            loaders = _loadersList.FirstOrDefault(s => s.CouldLoad(connectionString, null));
            if (loaders != null)
            {
                // Cloning hands the caller a fresh instance and leaves the list entry unchanged.
                return loaders.Clone() as ILoadSource;
            }

            // Null means no registered loader accepted the connection string.
            return null;
        }

        private static List<ILoadSource> _loadersList;
        private static Hashtable _loadersKeyTable;
    }

    internal class LoadSourceTableItem
    {
        public ILoadSource ILoadSource { get; set; }

        public DateTime RegistedDate { get; set; }

        public string Key { get; set; }
    }


    /// <summary>
    /// Supplies a logger whose context is the concrete loader type given as TImpl.
    /// </summary>
    public abstract class SourceLoaderBase<TImpl> : SourceLoaderBase
    {
        protected SourceLoaderBase() : base(Serilog.Log.ForContext<TImpl>())
        {

        }
    }

    public abstract class SourceLoaderBase : ILoadSource, ICloneable
    {
        public SourceLoaderBase(ILogger logger)
        {
            Logger = logger;
        }

        public abstract bool CouldLoad(string connectionString, string key);
        public abstract Stream Load(string connectionString);

        /// <summary>
        /// By default the parameters and timeout are ignored and the plain Load runs.
        /// </summary>
        public virtual Stream LoadWithParameters(string connectionString, IReadOnlyDictionary<string, string> parameters, TimeSpan? timeout = null)
            => Load(connectionString);

        protected ILogger Logger { get; private set; }

        /// <summary>
        /// Keys are matched case-insensitively, so "uri=C:\data\a.json" yields "C:\data\a.json". A
        /// missing URI gives an empty string, and a malformed connection string throws when
        /// assigned.
        /// </summary>
        protected string GetURI(string connectionString)
        {
            var csb = new DbConnectionStringBuilder { ConnectionString = connectionString };
            if (!csb.TryGetValue("URI", out var uri))
                return string.Empty;
            return uri as string;
        }

        public virtual string GetDescription(string connectionString)
            => GetURI(connectionString);

        public abstract object Clone();
    }

    public class LocalFileLoader : SourceLoaderBase<LocalFileLoader>
    {
        public override object Clone() => new LocalFileLoader();

        /// <summary>
        /// File.Exists is false for an empty path, so a connection string without URI is never
        /// claimed here.
        /// </summary>
        public override bool CouldLoad(string connectionString, string key) => File.Exists(GetURI(connectionString));

        public override Stream Load(string connectionString)
        {
            // Opens the file read-only; the caller owns and must dispose the stream.
            var stream = new FileStream(GetURI(connectionString), FileMode.Open, FileAccess.Read);
            Logger?.Debug("Source data loaded.");
            return stream;
        }
    }

    public class EmbeddedSourceLoader : SourceLoaderBase<EmbeddedSourceLoader>
    {
        private const string EmbeddedData = nameof(EmbeddedData);

        private string GetEmbeddedData(string connectionString)
        {
            var csr = new DbConnectionStringBuilder
            {
                ConnectionString = connectionString
            };
            csr.TryGetValue(EmbeddedData, out var val);
            return val as string;
        }

        /// <summary>
        /// Claims the connection string only when an EmbeddedData value is present and non-empty.
        /// </summary>
        public override bool CouldLoad(string connectionString, string key) => !string.IsNullOrEmpty(GetEmbeddedData(connectionString));

        public override Stream Load(string connectionString)
        {
            var embeddedString = GetEmbeddedData(connectionString);
            // The inline text is served as UTF-8 bytes, so "EmbeddedData=abc" yields a 3-byte
            // stream.
            var bytes = Encoding.UTF8.GetBytes(embeddedString);
            Logger?.Debug("Source data loaded.");
            return new MemoryStream(bytes);
        }

        /// <summary>
        /// Returns the key name itself rather than the embedded data.
        /// </summary>
        public override string GetDescription(string connectionString) => EmbeddedData;

        public override object Clone() => new EmbeddedSourceLoader();
    }
}
