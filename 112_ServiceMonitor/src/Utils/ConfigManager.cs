/*
 * Keeps the service configuration as one SystemConfig object for the whole process. It is loaded
 * lazily from an XML file under the relative conf folder with ExtendedXmlSerializer and written
 * back with the same library. Callers read and change single values through colon-separated key
 * paths in GetConfig and SetConfig, which decode or encode connection strings and some passwords
 * on the way. Changes stay in memory until SaveConfig() writes the whole object to disk. Two other
 * methods return XML text instead of writing files: a trimmed copy for registering a secondary
 * node, and a copy with secrets blanked.
 */
using ConfigMigration.Configuration.V60;
using ExtendedXmlSerializer.Configuration;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using System;
using System.IO;
using System.Text;

namespace ServiceMonitor.Utils
{
    internal static class ConfigManager
    {
        /// <summary>
        /// File name only; GetCyravexConfPath places it under the relative "conf" folder, so the path
        /// resolves against the process working directory.
        /// </summary>
        static string _filePath = "Cyravex.conf";

        /// <summary>
        /// Cached configuration, assigned only by the ServicesConfig getter; nothing in this class
        /// resets it, so edits made to the file on disk after the first load are not seen by a
        /// running process.
        /// </summary>
        static SystemConfig _servicesConfig = null;

        /// <summary>
        /// Guards the first load, the simplification before saving and every key-based read and
        /// write. Monitor locks are reentrant, so GetConfig and SetConfig can reach the
        /// ServicesConfig getter while holding this lock without blocking on the getter's own lock.
        /// </summary>
        static object _locker = new Object();

        #region private

        /// <summary>
        /// Reads and deserializes the whole file in one pass; StreamReader throws if the file or
        /// the conf folder is missing, and that exception reaches whoever first touched
        /// ServicesConfig.
        /// </summary>
        private static SystemConfig LoadConfig(string path)
        {
            SystemConfig servicesConfig = null;
            var reader = new ConfigurationContainer().Create();
            using (var textReader = new StreamReader(path))
            {
                servicesConfig = reader.Deserialize<SystemConfig>(textReader);
            }

            return servicesConfig;
        }

        /// <summary>
        /// Serializes completely before writing, so a serialization error leaves the existing file
        /// untouched; File.WriteAllText then replaces the file's whole content.
        /// </summary>
        private static void SaveConfig(SystemConfig config, string path)
        {
            var content = GetConfigContent(config);
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// 获取配置内容
        /// </summary>
        public static string GetConfigContent(SystemConfig config)
        {
            var serializer = new ConfigurationContainer()

                //忽略List<>中的Capcity属性(泛型List Capacity属性会默认被序列化保存在Xml文件中，为避免用户起冲突，设置忽略这个属性)
                .Ignore(typeof(System.Collections.Generic.List<>).GetProperty("Capacity"))
                .UseOptimizedNamespaces()
                .Create();

            // Indents with two spaces and uses the host platform's line break, so a file saved on
            // Windows and one saved on Linux differ in line endings.
            var content = serializer.Serialize(new System.Xml.XmlWriterSettings()
                                                          {
                                                              NewLineChars = Environment.NewLine,
                                                              Indent = true,
                                                              IndentChars = "  ",
                                                              Encoding = Encoding.UTF8,
                                                              DoNotEscapeUriAttributes = true
                                                          }, config);

            return content;
        }

        #endregion

        #region Get/Set Config

        public static SystemConfig ServicesConfig
        {
            get
            {
                // Double-checked lock: the outer test avoids locking once loaded, and the inner
                // test stops a thread that waited on the lock from loading the file a second time.
                // If LoadConfig throws, the field stays null and the next access tries again.
                if (_servicesConfig == null)
                {
                    lock (_locker)
                    {
                        if (_servicesConfig == null)
                        {
                            _servicesConfig = LoadConfig(GetCyravexConfPath());
                        }
                    }
                }
                return _servicesConfig;
            }
        }

        public static void SaveConfig()
        {
            SystemConfig config = null;

            // Only the simplification runs under the lock; the file write below happens outside
            // it, so two concurrent saves can finish in either order.
            lock (_locker)
            {
                //删除空节点 
                //空节点：所有属性都为Null（string类型属性和只有空节点才认为是空节点）
                config = (SystemConfig)ServicesConfig.Simplize(ServicesConfig);
            }
            SaveConfig(config, GetCyravexConfPath());
        }

        /// <summary>
        /// 注册节点时,创建一个新的配置文件.将Server设置为空，不创建Server节点
        /// </summary>
        public static string CreateNewEmptyConfigByNode(SharedMessages.Actors.SerializationData.NodeData nodeData)
        {
            var config = (SystemConfig)ServicesConfig.Simplize(ServicesConfig);

            config.Services = null;

            // The current node's cluster section supplies the primary's address, while the new
            // node's own host, port and secret come from nodeData; all three are null when
            // nodeData is null.
            var primaryNode = config.Cluster;
            config.Cluster = new Cluster()
            {
                Secret = nodeData?.Secret,
                Host = nodeData?.Host,
                Port = nodeData?.Port,
                Role = "secondary",
                PrimaryNode=new PrimaryNode()
                { 
                    Host = primaryNode?.Host,
                    Port = primaryNode?.Port
                }
            };

            var content = GetConfigContent(config);
            return content;
        }

        public static string CreateNewEmptyConfig_WithDesensitization()
        {
            SystemConfig empty = null;

            // Serializing to JSON and back builds a separate object graph, so blanking values
            // below leaves the cached configuration unchanged. Replace keeps collections created
            // in constructors from being appended to, which would duplicate list entries, and
            // DateParseHandling.None keeps date-like strings as strings.
            var s = Newtonsoft.Json.JsonConvert.SerializeObject(ServicesConfig);
            var allConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<SystemConfig>(s,
                new Newtonsoft.Json.JsonSerializerSettings
                {
                    DateParseHandling = Newtonsoft.Json.DateParseHandling.None,
                    ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace
                });

            empty = (SystemConfig)allConfig.Simplize(allConfig);
            if (empty.Cluster != null)
            {
                empty.Cluster.Secret = null;
            }

            // Blanks the three connection strings, the data protection key and the server-cluster
            // secret; each one is skipped when its section is absent.
            if (empty.Services.Server != null)
            {
                if (empty.Services.Server.DataExtraction != null)
                    empty.Services.Server.DataExtraction.ConnectionString = string.Empty;

                if (empty.Services.Server.Storage != null)
                    empty.Services.Server.Storage.ConnectionString = string.Empty;

                if (empty.Services.Server.IdentityServer != null)
                    empty.Services.Server.IdentityServer.ConnectionString = string.Empty;

                if (empty.Services.Server.Cookie != null)
                    empty.Services.Server.Cookie.DataProtectionKey = string.Empty;

                if (empty.Services.Server.ServerCluster != null)
                    empty.Services.Server.ServerCluster.Secret = string.Empty;
            }

            if (empty.Services.DataSourceService != null)
            {
                // Chained assignment: UserName is set to the empty string and that same value is
                // then assigned to UserPassword.
                empty.Services.DataSourceService.UserPassword =
                    empty.Services.DataSourceService.UserName = "";
            }

            if (empty.Services.MemoryDBService != null)
            {
                empty.Services.MemoryDBService.UserPassword =
                    empty.Services.MemoryDBService.UserName = "";
            }

            var content = GetConfigContent(empty);
            return content;
        }

        public static object GetConfig(string key)
        {
            object value = null;
            lock (_locker)
            {
                // key is a colon-separated path such as Services:Server:Storage:ConnectionString;
                // the tests below match only its ending, ignoring case.
                value = PropertyManager.Get(ServicesConfig, key);

                if (key.EndsWith("ConnectionString", StringComparison.OrdinalIgnoreCase))
                {
                    // Connection strings are decoded whatever EnableEncryptedConnectionString
                    // says, and the cast requires the resolved value to be a string or null.
                    value = EncryptionContext.Decode((string)value);
                }
                else if (key.EndsWith("BuiltInHttps:Certificate:Password", StringComparison.OrdinalIgnoreCase))
                {
                    string tempConfigValue = DecryptionUtils.Decode((string)value);
                    // When decoding yields null or empty, the stored value is returned unchanged
                    // instead.
                    value = string.IsNullOrEmpty(tempConfigValue) ? value : tempConfigValue;
                }
                else if (key.EndsWith("DistributedMemoryCache:ConfigString", StringComparison.OrdinalIgnoreCase))
                {
                    string tempConfigValue = DecryptionUtils.Decode((string)value);
                    value = string.IsNullOrEmpty(tempConfigValue) ? value : tempConfigValue;
                }
            }
            return value;
        }

        public static void SetConfig(string key, object value)
        {
            lock (_locker)
            {
                // && binds tighter than ||, so connection strings are encoded only while
                // EnableEncryptedConnectionString is true, but the certificate password is encoded
                // on every set. For example, setting Services:Server:Storage:ConnectionString with
                // the flag false stores the text as given. The change exists only in memory until
                // SaveConfig() runs.
                if ((key.EndsWith("ConnectionString", StringComparison.OrdinalIgnoreCase) && ServicesConfig.GlobalSettings.EnableEncryptedConnectionString.GetValueOrDefault() == true)
                    || key.EndsWith("BuiltInHttps:Certificate:Password", StringComparison.OrdinalIgnoreCase))
                {
                    value = EncryptionUtils.Encode((string)value);
                }
                PropertyManager.Set(ServicesConfig, key, value);
            }
        }

        public static string GetCyravexConfPath()
        {
            return Path.Combine("conf", _filePath);
        }

        #endregion
    }
}
