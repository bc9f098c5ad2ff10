/*
 * Prepares and starts, for an installer, a Windows application service and the PostgreSQL database
 * service that backs it. Command-line options are decoded from Base64 and given defaults, then
 * checked. The XML configuration file is rewritten with the storage connection strings, and the
 * bundled database is unzipped, initialized, registered and started. The application service is
 * then registered again, started, and polled over HTTP until its health endpoint answers. Every
 * step logs through RecordLog into the shared Program.LogInfos list, which SaveLog writes to disk.
 * External commands run through RunProcess, and its exit codes decide which numeric result code
 * each method returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.ServiceProcess;
using System.Net;
using System.Xml;
using System.Reflection;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using Microsoft.Win32;
using System.Diagnostics;
using System.Net.Http;
using System.IO.Compression;
using Newtonsoft.Json;

namespace StartCyravexServices
{
    internal static class Util
    {
        /// <summary>
        /// Used with ServiceController. The net and sc commands below spell the same name out
        /// literally, so a rename has to change both places.
        /// </summary>
        internal const string CyravexService = "CyravexService";

        internal const string CyravexDatabase = "CyravexDatabase";

        /// <summary>
        /// Returns 0 on success, 401 when applying the service account fails, 402 when net start
        /// fails, 501 when the health check never reports OK, and 1 on any exception. The account
        /// is applied only when both the name and the password are non-empty.
        /// </summary>
        internal static int StartCyravexService(Program.Options options)
        {
            if (string.IsNullOrEmpty(options.ServiceAccountName) == false && string.IsNullOrEmpty(options.ServiceAccountPassword) == false)
            {
                // Both values pass through EscapeArgument so that they stay inside their quotes.
                // RunProcess logs this command through HidePassword, so everything from password=
                // onward is masked.
                var exitCode = RunProcess("sc", $"config CyravexService obj=\"{EscapeArgument(options.ServiceAccountName)}\" password=\"{EscapeArgument(options.ServiceAccountPassword)}\"");
                // Only 1057, the Windows code for an invalid account name or password, counts as
                // failure here. Any other exit code from sc falls through to the start attempt.
                if (exitCode == 1057)
                {
                    RecordLog("Config CyravexService account name and password failed");
                    return 401;
                }
            }

            try
            {
                RecordLog("Begin start Cyravex Service");


                var cyravexService = new ServiceController(Util.CyravexService);
                int exit_code;
                // A stopped service is started directly. In any other state it is stopped, given
                // up to 20 seconds to reach Stopped, and then started again, so a running instance
                // is restarted.
                if (cyravexService.Status == ServiceControllerStatus.Stopped)
                {
                    exit_code = RunProcess("net", "start CyravexService");
                }
                else
                {
                    RunProcess("net", "stop CyravexService");

                    try
                    {
                        // WaitForStatus throws when 20 seconds pass without reaching Stopped. That
                        // is only logged, and the start below is still attempted.
                        cyravexService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 20));

                    }
                    catch (Exception)
                    {
                        Util.RecordLog("CyravexService service is not stopped");

                    }

                    exit_code = RunProcess("net", "start CyravexService");
                }

                // 1056 is the Windows code for a service that is already running, so it is
                // accepted as success together with 0.
                if (exit_code != 1056 && exit_code != 0)
                {
                    RecordLog("Failed to start cyravex service. ExitCode is " + exit_code);

                    if (exit_code == 1053)
                    {
                        RecordLog("Start the CyravexService service timeout. Please start it manually. If it still doesn't start, you can increase the timeout for starting the service.");
                    }
                    if (exit_code == 1069)
                    {
                        RecordLog("Error service account password.");
                        // After a logon failure the account is set back to LocalSystem. 402 is
                        // still returned, so a caller has to start the service again.
                        RunProcess("sc", "config CyravexService obj=\"LocalSystem\"");
                    }

                    return 402;
                }

                RecordLog("Begin check Cyravex status. Please be patient. It will take 1 to 3 minutes... ");

                // Polls for at most 200 tries three seconds apart, which is about ten minutes,
                // despite the shorter estimate in the log line.
                var inited = CheckCyravexEnterpriseStatus(options);

                if (!inited)
                {
                    RecordLog("Server cannot access.");
                    return 501;
                }

                RecordLog("End check Cyravex status.");
                return 0;
            }
            catch (Exception ex2)
            {
                RecordLog("Start Cyravex Service Exception: " + ex2.Message);
                return 1;
            }
        }

        /// <summary>
        /// Builds three new elements: DataExtraction, which uses the cache database; Storage, which
        /// uses the server database; and IdentityServer, which uses the identity database. They
        /// replace the same-named children of each Server element under the root's third child, and
        /// the file is saved back in place. For example, with Postgres, "Host=db;Port=5432;" and
        /// separate databases, Storage gets "Database=wynserverdata;Host=db;Port=5432;".
        /// </summary>
        internal static void FillCyravexConf(string cyravexPath, string databaseType, string connectionstring, bool restoreInitConfig, bool singleDatabaseMode, bool isEncryption)
        {
            // In single-database mode all three parts share the database "cyravex". Otherwise each
            // part gets its own database.
            string serverDbName = singleDatabaseMode ? "cyravex" : "wynserverdata";
            string cacheDbName = singleDatabaseMode ? "cyravex" : "wyndatacache";
            string isDbName = singleDatabaseMode ? "cyravex" : "wynis";

            // Oracle strings are used exactly as given. For every other type the database name is
            // put in front as a Database= key.
            string serverConnStr = databaseType == "Oracle" ? connectionstring : $"Database={serverDbName};" + connectionstring;
            string cacheConnStr = databaseType == "Oracle" ? connectionstring : $"Database={cacheDbName};" + connectionstring;
            string isConnStr = databaseType == "Oracle" ? connectionstring : $"Database={isDbName};" + connectionstring;

            // Applied after the strings are built and before encryption. The type and all three
            // strings are therefore replaced by the built-in Postgres on localhost port 5444,
            // which is the port InstallBuiltInDatabase registers, and they are still encoded when
            // encryption is on.
            if (restoreInitConfig)
            {
                databaseType = "Postgres";
                serverConnStr = "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=YOUR_DB_PASSWORD;Database=wynserverdata;";
                cacheConnStr = "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=YOUR_DB_PASSWORD;Database=wyndatacache;";
                isConnStr = "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=YOUR_DB_PASSWORD;Database=wynis;";
            }

            // The matching EnableEncryptedConnectionString flag is written further down under the
            // same condition, so the encoded strings and the flag stay together.
            if (isEncryption)
            {
                serverConnStr = EncryptionUtils.Encode(serverConnStr);
                cacheConnStr = EncryptionUtils.Encode(cacheConnStr);
                isConnStr = EncryptionUtils.Encode(isConnStr);
            }

            //Using XmlDocument to modify Cyravex.conf
            XmlDocument doc = new XmlDocument();
            // Load throws if the file is missing or is not valid XML. Nothing here catches that,
            // so the exception reaches the caller and the file is left unchanged.
            doc.Load(cyravexPath);

            //DataExtraction parameter
            XmlElement dbEle = doc.CreateElement("DataExtraction", doc.DocumentElement.NamespaceURI);
            // Every new element is created in the root element's namespace URI, so it belongs to
            // the same default namespace as the file instead of getting an empty one.
            XmlElement stytleTypeEle = doc.CreateElement("StorageType", doc.DocumentElement.NamespaceURI);
            stytleTypeEle.InnerText = databaseType;
            XmlElement connectionStringEle = doc.CreateElement("ConnectionString", doc.DocumentElement.NamespaceURI);
            connectionStringEle.InnerText = cacheConnStr;

            dbEle.AppendChild(stytleTypeEle);
            dbEle.AppendChild(connectionStringEle);
            //DataExtraction parameter

            //Storage parameter
            XmlElement storageEle = doc.CreateElement("Storage", doc.DocumentElement.NamespaceURI);
            XmlElement stytleTypeEle2 = doc.CreateElement("StorageType", doc.DocumentElement.NamespaceURI);
            stytleTypeEle2.InnerText = databaseType;
            XmlElement connectionStringEle2 = doc.CreateElement("ConnectionString", doc.DocumentElement.NamespaceURI);
            connectionStringEle2.InnerText = serverConnStr;

            storageEle.AppendChild(stytleTypeEle2);
            storageEle.AppendChild(connectionStringEle2);
            //Storage parameter

            //IdentityServer parameter
            XmlElement identityServerEle = doc.CreateElement("IdentityServer", doc.DocumentElement.NamespaceURI);
            XmlElement providerEle = doc.CreateElement("Provider", doc.DocumentElement.NamespaceURI);
            // The identity provider is always set to the fixed value Server, whatever the database
            // type.
            providerEle.InnerText = "Server";
            XmlElement stytleTypeEle3 = doc.CreateElement("StorageType", doc.DocumentElement.NamespaceURI);
            stytleTypeEle3.InnerText = databaseType;
            XmlElement connectionStringEle3 = doc.CreateElement("ConnectionString", doc.DocumentElement.NamespaceURI);
            connectionStringEle3.InnerText = isConnStr;
            identityServerEle.AppendChild(providerEle);
            identityServerEle.AppendChild(stytleTypeEle3);
            identityServerEle.AppendChild(connectionStringEle3);
            //IdentityServer parameter

            XmlElement docNode = doc.DocumentElement;
            if (isEncryption)
            {
                // The connection-string settings are looked up by position, not by name. The
                // second child of the root is taken as the node that holds
                // EnableEncryptedConnectionString, so the layout of Cyravex.conf has to keep that
                // order.
                XmlNode confNode = docNode.ChildNodes.Item(1);
                foreach (XmlElement subConfigNode in confNode.ChildNodes)
                {
                    if (subConfigNode.Name == "EnableEncryptedConnectionString")
                    {
                        confNode.RemoveChild(subConfigNode);
                    }
                }
                // A new flag element set to true is appended after the existing ones are taken out
                // of the same node.
                var encryptionEle = doc.CreateElement("EnableEncryptedConnectionString", doc.DocumentElement.NamespaceURI);
                encryptionEle.InnerText = "true";
                confNode.AppendChild(encryptionEle);
            }
            // Like the encryption node, the Server section is found by position as the root's
            // third child. Each foreach here casts child nodes to XmlElement, so these sections
            // are expected to hold only elements and no comments.
            XmlNode configNode = docNode.ChildNodes.Item(2);
            foreach (XmlElement subConfigNode in configNode.ChildNodes)
            {
                if (subConfigNode.Name == "Server")
                {
                    foreach (XmlElement storgeNode in subConfigNode.ChildNodes)
                    {

                        if (storgeNode.Name == "Storage")
                        {
                            subConfigNode.RemoveChild(storgeNode);
                        }
                    }
                    foreach (XmlElement extractNode in subConfigNode.ChildNodes)
                    {

                        if (extractNode.Name == "DataExtraction")
                        {
                            subConfigNode.RemoveChild(extractNode);
                        }
                    }
                    foreach (XmlElement idsrvNode in subConfigNode.ChildNodes)
                    {

                        if (idsrvNode.Name == "IdentityServer")
                        {
                            subConfigNode.RemoveChild(idsrvNode);
                        }
                    }

                    // The new elements go to the end of Server in the order DataExtraction,
                    // Storage, IdentityServer.
                    subConfigNode.AppendChild(dbEle);
                    subConfigNode.AppendChild(storageEle);
                    subConfigNode.AppendChild(identityServerEle);
                }
            }

            doc.Save(cyravexPath);
        }

        /// <summary>
        /// Each option that is present is decoded from Base64 as UTF-8, so "UG9zdGdyZXM=" becomes
        /// "Postgres". Null options stay null. Invalid Base64 throws FormatException from
        /// ConvertFromBase64, and nothing here catches it.
        /// </summary>
        internal static void ConvertArgs(Program.Options opts)
        {
            if (opts.InstallPath != null)
            {
                opts.InstallPath = ConvertFromBase64(opts.InstallPath);
            }

            if (opts.DatabaseType != null)
            {
                opts.DatabaseType = ConvertFromBase64(opts.DatabaseType);
            }

            if (opts.ConnectionString != null)
            {
                opts.ConnectionString = ConvertFromBase64(opts.ConnectionString);
            }

            if (opts.LicenseKey != null)
            {
                opts.LicenseKey = ConvertFromBase64(opts.LicenseKey);
            }

            // The account name and password are optional and are decoded only when given.
            if (opts.ServiceAccountName != null)
            {
                opts.ServiceAccountName = ConvertFromBase64(opts.ServiceAccountName);
            }

            if (opts.ServiceAccountPassword != null)
            {
                opts.ServiceAccountPassword = ConvertFromBase64(opts.ServiceAccountPassword);
            }
        }

        /// <summary>
        /// Null or empty messages are dropped. Every other message gets a timestamp in the current
        /// culture's default format, is kept in Program.LogInfos for SaveLog, and is echoed to the
        /// console.
        /// </summary>
        internal static void RecordLog(string message)
        {
            if (string.IsNullOrEmpty(message)) return;
            message = $"[{DateTime.Now}] {message}";
            Program.LogInfos.Add(message);
            Console.WriteLine(message);
        }

        /// <summary>
        /// Maps aliases to canonical names without regard to case, so "PostgreSQL" becomes
        /// "postgresql" and then "Postgres". Unknown names give null, which ValidateParameter
        /// treats as unsupported. A null argument throws, so callers have to check for null first.
        /// </summary>
        internal static string FormatDatabaseType(string databaseType)
        {
            switch (databaseType.ToLower())
            {
                case "sqlserver":
                case "sql server":
                case "microsoft sql server":
                case "ms sql server":
                    return "SqlServer";
                case "mysql":
                    return "MySql";
                case "postgres":
                case "postgresql":
                    return "Postgres";
                case "oracle":
                    return "Oracle";
                case "kingbase":
                    return "Kingbase";
                case "dm":
                    return "DM";
                default:
                    return null;
            }
        }

        internal static void ReadyCyravexService(Program.Options opts)
        {
            // An existing CyravexService is stopped and deleted before it is registered again. The
            // 10-second sleep gives Windows time to finish the deletion, or the new create may
            // fail.
            var cyravexSrv = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "CyravexService");
            // FirstOrDefault returns null when no service has that name, and in that case the
            // service is simply registered.
            if (cyravexSrv == default)
            {
                RegisterCyravexService(opts);
                return;
            }

            RecordLog("Begin unregister existing CyravexService.");
            // The exit codes of stop and delete are ignored, so registration is attempted even if
            // either one fails.
            RunProcess("sc", "stop CyravexService");
            RunProcess("sc", "delete CyravexService");
            RecordLog("End unregister existing CyravexService. Wait 10 seconds for the windows response");

            Thread.Sleep(10000);
            RegisterCyravexService(opts);
        }

        /// <summary>
        /// Writes a string value under a fixed subkey of HKEY_CURRENT_USER, creating the subkey if
        /// it does not exist. Any failure is swallowed, so callers get no sign that the write was
        /// lost.
        /// </summary>
        internal static void SaveInfoToRegister(string key, string value)
        {
            try
            {
                using (var key2 = Registry.CurrentUser.CreateSubKey("SOFTWARE\\GrapeCity\\Cyravex"))
                {
                    key2.SetValue(key, value);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Decoding runs first so that a given InstallPath is already plain text before the
        /// emptiness check. Without one, the path defaults to two levels above the executable's
        /// folder: for C:\App\Monitor\Tools\x.exe it becomes C:\App.
        /// </summary>
        internal static void InitParameter(Program.Options opts)
        {
            if (opts.NeedConvertFromBase64)
            {
                RecordLog("Convert parameter from Base64.");
                ConvertArgs(opts);
            }

            if (string.IsNullOrEmpty(opts.InstallPath))
            {
                var dirInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                opts.InstallPath = dirInfo.Parent.Parent.FullName;
            }
        }

        /// <summary>
        /// Returns 0 or 1. The type and the connection string must be given together or both left
        /// out, and leaving both out passes. The type is checked only through FormatDatabaseType
        /// and is not replaced by its canonical form, so "MS SQL Server" passes while "db2" fails.
        /// </summary>
        internal static int ValidateParameter(Program.Options opts)
        {
            int result = 0;
            if ((opts.DatabaseType == null && opts.ConnectionString != null)
                || (opts.DatabaseType != null && opts.ConnectionString == null))
            {
                RecordLog("Database type and connection string need to be entered together.");
                result = 1;
            }
            else if (opts.DatabaseType != null && FormatDatabaseType(opts.DatabaseType) == null)
            {
                RecordLog("Unsupported database type");
                result = 1;
            }

            if (result == 1)
            {
                RecordLog("Run the command 'install.bat --help' for more information");
            }

            return result;
        }

        /// <summary>
        /// Returns 0 only when the service reports Result 0. Otherwise it returns 10000, including
        /// for exceptions, for Results 1 and 2, and for any other Result, which gets no specific
        /// log line.
        /// </summary>
        internal static int RegisterLicenseKey(Program.Options options)
        {
            int errorCode = 10000;
            try
            {
                RecordLog("Begin register license.");

                var client = new HttpClient();
                // The key is wrapped in double quotes so that the body is a single JSON string.
                var json = "\"" + options.LicenseKey + "\"";
                var httpContent = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                // The call blocks on .Result. The local port 51980 is the same one the health
                // check polls, so the service has to be up before this call.
                var httpResult = client.PostAsync("http://localhost:51980/api/v1/license/active", httpContent).Result;
                var body = httpResult.Content.ReadAsStringAsync().Result;
                // A failed request, an unreadable body or a null result all end up in the catch
                // below and leave 10000.
                var response = JsonConvert.DeserializeObject<LicenseActiveResult>(body);

                if (response.Result == 0) // Result If 0 success.
                {
                    errorCode = 0;
                    RecordLog("Success register license.");
                }
                else if (response.Result == 1)
                {
                    RecordLog("Failed register license. Error message : " + (response.ErrorMessage ?? "Unkown error"));
                }
                else if (response.Result == 2)
                {
                    RecordLog("Failed register license. Need offline active");
                }

                RecordLog("End register license.");
            }
            catch (Exception ex)
            {
                RecordLog("Exception register license. " + ex.Message);
            }

            return errorCode;
        }

        /// <summary>
        /// An installer-driven run (WixRun) writes to a fixed file in TEMP, which is overwritten on
        /// every run. Other runs write to a new file under InstallPath\logs\install, named like
        /// "logyyyy-MM-dd HH.mm.ss.txt" with dots because colons are not allowed in Windows file
        /// names. Any failure, including an unset TEMP, is swallowed.
        /// </summary>
        internal static void SaveLog(Program.Options opts)
        {
            try
            {
                if (opts.WixRun)
                {
                    var filePath = Environment.GetEnvironmentVariable("TEMP");
                    File.WriteAllLines(Path.Combine(filePath, "CyravexStartServiceLog.txt"), Program.LogInfos);
                }
                else
                {
                    var logPath = Path.Combine(opts.InstallPath, "logs");
                    var installLogPath = Path.Combine(logPath, "install");
                    if (!Directory.Exists(logPath)) Directory.CreateDirectory(logPath);
                    if (!Directory.Exists(installLogPath)) Directory.CreateDirectory(installLogPath);
                    File.WriteAllLines(Path.Combine(installLogPath, "log" + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss") + ".txt"), Program.LogInfos);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Extracts pgsql.zip from the Cyravex folder under CommonApplicationData into the pgsql
        /// folder next to it. A bin subfolder that already exists counts as already extracted.
        /// Returns false only when extraction throws.
        /// </summary>
        internal static bool UnzipPostgres()
        {
            Util.RecordLog("Begin unzip Postgres");

            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            var sourcePath = Path.Combine(folderPath, "Cyravex\\pgsql.zip");
            var destinationPath = Path.Combine(folderPath, "Cyravex\\pgsql");

            if (Directory.Exists(Path.Combine(destinationPath, "bin")))
            {
                Util.RecordLog("No need upzip pgsql. Because the file floder already exist");
            }
            else
            {
                try
                {
                    // ExtractToDirectory throws when a target file already exists. A pgsql folder
                    // left without bin therefore makes this return false.
                    ZipFile.ExtractToDirectory(sourcePath, destinationPath);
                }
                catch (Exception ex)
                {
                    Util.RecordLog("Unzip Postgres error. Message:" + ex.Message);
                    return false;
                }
            }

            Util.RecordLog("End UnzipPostgres");
            return true;
        }

        /// <summary>
        /// Returns 0 if the service already runs, and otherwise the result of StartCyravexDatabase.
        /// When the service does not exist, reading Status throws, and the code below installs it.
        /// Failure codes are 302 for the password file, 303 for initdb and 304 for pg_ctl register,
        /// and 305 comes from the start.
        /// </summary>
        internal static int InstallBuiltInDatabase(string postgresPath, string cyravexDataPath)
        {
            Util.RecordLog("Begin Install built-in database");
            try
            {
                var cyravexDb = new ServiceController(Util.CyravexDatabase);
                if (cyravexDb.Status == ServiceControllerStatus.Running)
                {
                    Util.RecordLog("CyravexDatabase is Running");
                    return 0;
                }
                else
                {
                    Util.RecordLog("CyravexDatabase is Stopped, Now start it.");
                    return StartCyravexDatabase(cyravexDataPath);
                }
            }
            catch (Exception ex)
            {
                Util.RecordLog("The CyravexDatabase service no exist. Now register and start it. Exception message is " + ex.Message);
            }

            var alreadyHasData = false;
            var userName = "cyravex-enterprise";
            var rawPWD = "YOUR_DB_PASSWORD";
            var port = "5444";
            // initdb reads the superuser password from this file through --pwfile, so the file has
            // to be written before initdb runs.
            var tmpPWDFile = Path.Combine(postgresPath, @"pgsql\belrovan_tmp.txt");
            var initdbPath = Path.Combine(postgresPath, @"pgsql\bin\initdb.exe");
            // Creates the cluster with the given superuser name, UTF8 encoding and md5 password
            // authentication.
            var initdbArguments = string.Format("-D \"{0}\" --pwfile=\"{1}\" -U {2} -E UTF8 -A md5", cyravexDataPath, tmpPWDFile, userName);
            var pgctlPath = Path.Combine(postgresPath, @"pgsql\bin\pg_ctl.exe");
            // The service is registered with automatic start on port 5444 under the name
            // CyravexDatabase, which is the name StartCyravexDatabase and the ServiceController checks
            // use.
            var pgctlArguments = string.Format("register -D \"{0}\" -S auto -t 10 -o \"-p {1}\" -N CyravexDatabase", cyravexDataPath, port);

            // The password file is written even when the data folder exists and initdb is skipped.
            bool serialized = SerializePWD(tmpPWDFile, rawPWD);
            if (!serialized)
            {
                return 302;
            }

            // An existing data folder is reused without running initdb, so the cluster keeps the
            // users and password it already has.
            if (Directory.Exists(cyravexDataPath))
            {
                alreadyHasData = true;
                RecordLog("The cyravex_data floder already exist");
            }
            else
            {
                RecordLog("The cyravex_data floder no exist before init built-in database");
            }

            if (!alreadyHasData)
            {
                RecordLog("Begin init built-in database");
                int exitCode = RunProcess(initdbPath, initdbArguments);
                if (exitCode != 0)
                {
                    RecordLog("Failed to init built-in database");
                    return 303;
                }
                RecordLog("End init built-in database");
            }

            Util.RecordLog("Begin register CyravexDatabase");

            // Reached only when the service was not found above, so pg_ctl registers a new service
            // name.
            int pgReslut = RunProcess(pgctlPath, pgctlArguments);
            if (pgReslut != 0)
            {
                RecordLog("Failed to register CyravexDatabase");
                return 304;

            }
            else
            {
                Util.RecordLog("End register CyravexDatabase");
                // The display name and description are cosmetic, and their exit codes are ignored.
                RunProcess("sc", "config CyravexDatabase displayName=\"CyravexDatabase\"");
                RunProcess("sc", "description CyravexDatabase \"Cyravex Database Service\"");
                Util.RecordLog("Success Install built-in database");

                return StartCyravexDatabase(cyravexDataPath);
            }
        }

        /// <summary>
        /// Returns 0 or 305. A postmaster.pid left in the data directory is cleared through
        /// StopPostgresProcess before net start runs.
        /// </summary>
        internal static int StartCyravexDatabase(string dataDirectory)
        {
            RecordLog("Begin start CyravexDatabase");

            if (File.Exists(Path.Combine(dataDirectory, "postmaster.pid")))
            {
                StopPostgresProcess(dataDirectory);
            }

            int exitcode = RunProcess("net", $"start CyravexDatabase");

            if (exitcode != 0)
            {
                RecordLog("Failed to start CyravexDatabase");
                return 305;
            }

            RecordLog("End start CyravexDatabase");
            return 0;
        }

        /// <summary>
        /// Runs a command hidden and without the shell, logs its output, and returns its exit code,
        /// or -1 if it could not be launched. The working directory is the folder of name when name
        /// has one, otherwise the current directory: "sc" gives an empty folder and so falls back,
        /// while the full initdb path runs inside its own bin folder.
        /// </summary>
        internal static int RunProcess(string name, string arguments, string path = null)
        {
            RecordLog("Run process. Command key is " + name + ". Arguments is " + HidePassword(arguments));

            int exitCode = 0;
            if (path == null)
            {
                path = Path.GetDirectoryName(name);
            }
            if (string.IsNullOrEmpty(path))
            {
                path = Environment.CurrentDirectory;
            }

            var processStartInfo = new ProcessStartInfo
            {
                UseShellExecute = false,
                WorkingDirectory = path,
                FileName = name,
                Arguments = arguments,
                Verb = "runas",
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            try
            {
                Process process = Process.Start(processStartInfo);
                // Both output streams are read while the process runs, so a child that writes
                // more than the pipe buffer holds does not block on its write.
                var errorTask = process.StandardError.ReadToEndAsync();
                // Standard output is logged even when it is empty. Error output is logged only
                // when it has text.
                string standardOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;

                RecordLog("Process standard output: " + standardOutput);
                {
                    string output = errorTask.Result;
                    if (!string.IsNullOrEmpty(output))
                    {
                        RecordLog("Process error output: " + output);
                    }
                }
            }
            catch (Exception e)
            {
                // -1 keeps launch failures apart from real exit codes. Callers compare against 0
                // or specific codes, so -1 counts as a failure.
                exitCode = -1;
                RecordLog("Run Process function expection. Expcetion message " + e.Message);
            }

            return exitCode;
        }

        /// <summary>
        /// The inverse of ConvertFromBase64, except that null becomes the empty string. "Postgres"
        /// gives "UG9zdGdyZXM=".
        /// </summary>
        internal static string ToBase64(string s)
        {
            if (s == null) return "";
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
        }

        private static string HidePassword(string arguments)
        {
            if (string.IsNullOrEmpty(arguments)) return arguments;
            // Replaces everything from the first "password=", in any case, to the end of the
            // string, and Singleline lets this cross line breaks. For example, config X obj="u"
            // password="p" is logged as config X obj="u" password=******.
            return Regex.Replace(arguments, "password=.*$", "password=******", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static string EscapeArgument(string value)
        {
            // Follows Windows command-line quoting. Backslashes in front of a quote are doubled
            // and the quote is escaped, so ab"c becomes ab\"c. Trailing backslashes are doubled
            // because the caller adds a closing quote after them, so dir\ becomes dir\\. A null
            // value throws, which is why StartCyravexService checks for empty values first.
            var escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            return Regex.Replace(escaped, "(\\\\+)$", "$1$1");
        }

        private static void RegisterCyravexService(Program.Options opts)
        {
            RecordLog("Begin register CyravexService");

            // The service runs Monitor\ServiceMonitor.exe under InstallPath with delayed automatic
            // start. The exit codes of both sc calls are ignored.
            var srvPath = Path.Combine(opts.InstallPath, @"Monitor\ServiceMonitor.exe");
            RunProcess("sc", "create CyravexService binPath=\"" + srvPath + "\" start=delayed-auto Displayname=\"CyravexService\"");
            RunProcess("sc", "description CyravexService \"Cyravex Application Service\"");

            RecordLog("End register CyravexService");
        }

        /// <summary>
        /// Reads the PID from the first line of postmaster.pid and kills only a process named
        /// postgres with that ID. It then waits 10 seconds and deletes the file. If the PID cannot
        /// be parsed it is 0 and no process matches. Every exception is logged and swallowed, so
        /// StartCyravexDatabase goes on to net start either way.
        /// </summary>
        private static void StopPostgresProcess(string dataDirectory)
        {
            try
            {
                RecordLog("The postmater.pid aleardy exist. Now stop postgres process and delete it");

                var pidPath = Path.Combine(dataDirectory, "postmaster.pid");
                var contents = File.ReadLines(pidPath);

                int.TryParse(contents.ElementAt(0), out var pidNumber);
                var listProcess = Process.GetProcesses();
                var pgProcess = listProcess.Where(p => p.ProcessName == "postgres" && p.Id == pidNumber);
                foreach (var p in pgProcess)
                {
                    RecordLog($"Kill the process where id is {pidNumber}.");
                    p.Kill();
                }
                Thread.Sleep(10000);

                if (File.Exists(pidPath))
                {
                    File.Delete(pidPath);
                }

                RecordLog("Stop postgres process and delete postmater.pid file success. Current time is" + DateTime.Now.ToString());
            }
            catch (Exception ex)
            {
                RecordLog($"Stop postgres process and delete postmater.pid file exception. Exception message is {ex.Message}. Current time is {DateTime.Now}");
            }
        }

        /// <summary>
        /// Writes the password as plain text, replacing any existing file. Returns false after
        /// logging when the write fails, which InstallBuiltInDatabase turns into 302.
        /// </summary>
        private static bool SerializePWD(string tempPWDFile, string rawPWD)
        {
            try
            {
                File.WriteAllText(tempPWDFile, rawPWD);
                return true;
            }
            catch (Exception ex)
            {
                RecordLog("Failed to serialize temp file. exception: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Throws FormatException on invalid Base64. Callers let it propagate.
        /// </summary>
        private static string ConvertFromBase64(string s)
        {
            var bytes = System.Convert.FromBase64String(s);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Requests the health endpoint up to 200 times with a three-second sleep after every
        /// attempt. A refused connection or an error status makes GetResponse throw, and the catch
        /// lets the loop keep polling.
        /// </summary>
        private static bool CheckCyravexEnterpriseStatus(Program.Options options)
        {
            var healthCheckUrl = "http://localhost:51980/api/healthcheck";
            Util.RecordLog("helathCheckUrl : " + healthCheckUrl);

            int i = 0;
            HttpStatusCode status = HttpStatusCode.InternalServerError;
            HttpWebResponse rep = null;

            while (i < 200 && status != HttpStatusCode.OK)
            {
                try
                {
                    if (WebRequest.Create(healthCheckUrl) is HttpWebRequest req)
                    {
                        rep = req.GetResponse() as HttpWebResponse;
                        status = rep.StatusCode;
                    }
                }
                catch
                {
                    if (rep != null) status = rep.StatusCode;
                }

                Thread.Sleep(3000);
                i++;
            }

            // The attempt counter is checked before the status, so reaching 200 attempts is
            // reported as a timeout.
            if (i == 200)
            {
                Util.RecordLog("Timeout to check Cyravex status.");
                return false;
            }
            else if (status == HttpStatusCode.OK)
            {
                Util.RecordLog("Cyravex is ready.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Folds the segments with Path.Combine starting from an empty string, and no arguments
        /// gives the empty string. ("C:\App", "Monitor", "conf") gives C:\App\Monitor\conf. A
        /// rooted segment later in the list replaces everything before it, as Path.Combine does.
        /// </summary>
        public static string CombinePaths(params string[] paths)
        {
            if (paths.Length < 1)
            {
                return string.Empty;
            }

            var result = string.Empty;
            foreach (var item in paths)
            {
                result = Path.Combine(result, item);
            }
            return result;
        }

        /// <summary>
        /// Makes sure Monitor\conf exists and moves the conf file and its .sample into it. Each
        /// file is moved only when its source exists and its target does not, so nothing is
        /// overwritten. The new conf path is returned whether or not a file is actually there.
        /// </summary>
        public static string MoveCyravexFile(string oldPath, string installPath)
        {
            //if conf floder no exist, create
            var confFloderPath = CombinePaths(installPath, "Monitor", "conf");
            var confFilePath = CombinePaths(installPath, "Monitor", "conf", "Cyravex.conf");

            if (!Directory.Exists(confFloderPath))
            {
                Directory.CreateDirectory(confFloderPath);
            }
            //move Cyravex.conf
            if (File.Exists(oldPath) && !File.Exists(confFilePath))
            {
                File.Move(oldPath, confFilePath);
            }

            //move Cyravex.conf.sample
            var oldsamplePath = CombinePaths(installPath, "Monitor", "Cyravex.conf.sample");
            var samplePath = CombinePaths(installPath, "Monitor", "conf", "Cyravex.conf.sample");
            if (File.Exists(oldsamplePath) && !File.Exists(samplePath))
            {
                File.Move(oldsamplePath, samplePath);
            }

            return confFilePath;
        }
    }
}
