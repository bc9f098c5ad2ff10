/*
 * Installs or restarts the Cyravex monitor from the command line and returns an exit code. Main
 * parses and validates the options, then MainEntrance picks one of four setup paths. The first
 * choice is whether the WiX installer ran it (-w); the second is whether both a database type and
 * a connection string were given, since the built-in database is used otherwise. Each path
 * prepares Monitor\Cyravex.conf, gets a database ready and then calls Util.StartCyravexService.
 * Every result is logged through Util.RecordLog, and Main writes the log with Util.SaveLog once
 * parsing succeeds.
 */
using System.Net.Http.Headers;
using System.Net.Http;
using CommandLine;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.ServiceProcess;
using GrapeCity.Enterprise.Monitor.Common.Utils;
using System.Runtime.CompilerServices;

namespace StartCyravexServices
{
    class LicenseActiveResult
    {
        public int Result { get; set; } = 1;
        public string? ErrorMessage { get; set; }
    }


    class Program
    {
        /// <summary>
        /// Bound by CommandLineParser; the hidden options are not shown in help output but parse
        /// the same way as the others.
        /// </summary>
        public class Options
        {
            [Option('d', Required = false, HelpText = "(Required: false) Set database type. Support SQLServer, MySQL and PostgreSQL and Kingbase and DM. The default value is the built-in database type")]
            public string? DatabaseType { get; set; }

            [Option('c', Required = false, HelpText = "(Required: false) Set database connection string. The default value is the built-in database connection string")]
            public string? ConnectionString { get; set; }

            [Option('l', Required = false, HelpText = "(Required: false) Set license key. The default value the trial license key")]
            public string? LicenseKey { get; set; }


            /// <summary>
            /// Every run path combines this with relative paths such as Monitor\Cyravex.conf, so it
            /// has to hold the install root.
            /// </summary>
            [Option('p', Required = false, Hidden = true)]
            public string? InstallPath { get; set; }


            /// <summary>
            /// Selects the WiX branch of MainEntrance, which skips Util.ReadyCyravexService and
            /// license registration.
            /// </summary>
            [Option('w', Required = false, Default = false, Hidden = true)]
            public bool WixRun { get; set; }


            [Option('b', Required = false, Default = false, Hidden = true)]
            public bool NeedConvertFromBase64 { get; set; }

            [Option('e', Required = false, Default = false, HelpText = "(Required: false) Whether to encrypt the database connection string")]
            public bool Encryption { get; set; }

            [Option("Server", Required = false, Default = false, Hidden = true)]
            public bool InstallServer { get; set; }

            [Option("ServiceAccountName", Required = false, Default = "", Hidden = true)]
            public string? ServiceAccountName { get; set; }

            [Option("ServiceAccountPassword", Required = false, Default = "", Hidden = true)]
            public string? ServiceAccountPassword { get; set; }

            /// <summary>
            /// Passed to FillCyravexConf only on the custom-database path; both built-in paths pass
            /// false.
            /// </summary>
            [Option("SingleDatabaseMode", Required = false, Default = false, Hidden = false)]
            public bool SingleDatabaseMode { get; set; }
        }


        internal static List<string> LogInfos = new List<string>();

        /// <summary>
        /// Returns the process exit code: 0 for success, the validation or run error code
        /// otherwise, or InstallFailed when parsing fails or an exception escapes.
        /// </summary>
        static int Main(string[] args)
        {
            var exitCode = 0;
            try
            {
                // WithParsed runs only when the arguments bind to Options; otherwise WithNotParsed
                // sets the code and no log is saved.
                Parser.Default.ParseArguments<Options>(args).WithParsed(opts =>
                {
                    Util.InitParameter(opts);
                    // InitParameter runs first so that validation sees the initialised options;
                    // any code other than Normal skips MainEntrance and becomes the exit code.
                    exitCode = Util.ValidateParameter(opts);
                    if (exitCode == (int)ErrorType.Normal)
                    {
                        exitCode = MainEntrance(opts);
                    }

                    // Success is tested against literal 0; RegisterLicenseFailedButSuccessRun is
                    // logged as success but is still returned as a non-zero exit code.
                    if (exitCode == 0)
                    {
                        Util.RecordLog("INSTALL SUCCESS.");
                    }
                    else if (exitCode == (int)ErrorType.RegisterLicenseFailedButSuccessRun)
                    {
                        Util.RecordLog("INSTALL SUCCESS. But license register failed.");
                    }
                    else
                    {
                        Util.RecordLog("INSTALL FAILED. Exit code is " + exitCode);
                    }
                    // An exception thrown before this line skips SaveLog, and the catch below only
                    // records its message.
                    Util.SaveLog(opts);
                }).WithNotParsed(errs =>
                {
                    exitCode = (int)ErrorType.InstallFailed;
                });
            }
            catch (Exception e)
            {
                Util.RecordLog("Run expection: " + e.Message);
                exitCode = (int)ErrorType.InstallFailed;
            }

            return exitCode;
        }

        /// <summary>
        /// Logs the inputs with the connection string and license key masked, then runs the chosen
        /// setup path; for example, no -d and no -c means the built-in database is used.
        /// </summary>
        static int MainEntrance(Options options)
        {
            Util.RecordLog("Database Type = " + (options.DatabaseType == null ? "Built-in database type" : options.DatabaseType));
            Util.RecordLog("Connection String = " + (options.ConnectionString == null ? "Built-in connection string" : "******"));
            Util.RecordLog("License Key = " + (options.LicenseKey == null ? "Trial license key" : "******"));

            if (options.WixRun)    //wix执行需要确认是否安装了dotnet core6
            {
                // The install path is written to the registry before the dotnet check, so it is
                // recorded even when that check fails.
                Util.SaveInfoToRegister("InstallPath", options.InstallPath);

                // Only a RunProcess result of -1 counts as missing .NET; other non-zero results
                // let the install continue.
                if (Util.RunProcess("dotnet", "--version") == -1)
                { 
                    return (int)ErrorType.UnDotnetCore6Env;
                }

                if (options.DatabaseType == null || options.ConnectionString == null)    //Wix 内置数据库
                {
                    return WixBuiltInDatabaseRun(options);
                }
                else     //Wix自定义数据库
                {
                    return WixCustomDatabaseRun(options);
                }
            }

            // Only the non-WiX path reaches this preparation step.
            Util.ReadyCyravexService(options);
            int ret;
            if (options.DatabaseType == null || options.ConnectionString == null)    //Bat 内置数据库
            {
                ret = BatBuiltInDatabaseRun(options);
            }
            else    //Bat 自定义数据库
            {
                ret = BatCustomDatabaseRun(options);
            }

            if (ret == 0)
            {
                // A license is registered only when a key was given and the services started with
                // 0; its result then replaces ret.
                if (options.LicenseKey != null)
                {
                    ret = Util.RegisterLicenseKey(options);
                }
            }
            return ret;
        }



        /// <summary>
        /// Resets Cyravex.conf, unzips and installs the bundled PostgreSQL, waits for
        /// CyravexDatabase to run, starts the services and records "BuildIn" in the registry only
        /// when that start returns 0.
        /// </summary>
        static int WixBuiltInDatabaseRun(Options options)
        {
            Util.RecordLog("Wix uses built-in database.");
            int ret;
            try
            {
                var cyravexPath = Path.Combine(options.InstallPath, @"Monitor\Cyravex.conf");
                // MoveCyravexFile may return a different path, so the returned value must be used from
                // here on.
                cyravexPath = Util.MoveCyravexFile(cyravexPath, options.InstallPath);
                // Empty type and connection string with restoreInitConfig set bring the conf back
                // to its built-in settings.
                Util.FillCyravexConf(cyravexPath, "", "", restoreInitConfig: true, singleDatabaseMode: false, options.Encryption);
                string programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                // This path keeps the database under ProgramData\Cyravex\pgsql\cyravex_data, while
                // the Bat path passes InstallPath and uses SilentInstall\cyravex_data.
                var postgresPath = Path.Combine(programDataFolder, "Cyravex");
                var postgresDataPath = Path.Combine(programDataFolder, "Cyravex\\pgsql\\cyravex_data");

                if (!Util.UnzipPostgres())
                {
                    return (int)ErrorType.UnzipPostgresZipFailed;
                }

                var err = Util.InstallBuiltInDatabase(postgresPath, postgresDataPath);

                // A non-zero install code is returned unchanged; exceptions in this method turn
                // into 1 instead.
                if (err != 0)
                {
                    return err;
                }

                var dbService = new ServiceController("CyravexDatabase");
                // WaitForStatus throws when the service is not running within 20 seconds. The
                // catch below then turns that into exit code 1 without starting the Cyravex services.
                dbService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 20));
                ret = Util.StartCyravexService(options);
                if (ret == 0)
                {
                    Util.SaveInfoToRegister("DatabaseType", "BuildIn");
                }
            }
            catch (Exception e)
            {
                Util.RecordLog("Start Cyravex exception. Exception message is " + e.Message + " ");
                ret = 1;
            }
            return ret;
        }

        /// <summary>
        /// Unlike BatCustomDatabaseRun, it runs no ValidateDatabaseConnect step before
        /// CustomDatabaseRun.
        /// </summary>
        static int WixCustomDatabaseRun(Options options)
        {
            Util.RecordLog($"Wix uses custom database. Install path: {options.InstallPath}. Database type: {options.DatabaseType}. Connnect string: ******");

            var ret = CustomDatabaseRun(options);
            return ret;
        }

        /// <summary>
        /// Has no try/catch, so an exception here reaches Main and ends as InstallFailed.
        /// </summary>
        static int BatBuiltInDatabaseRun(Options options)
        {
            Util.RecordLog("Bat uses built-in database");
            bool ok = true;
            // A missing CyravexDatabase service means a fresh install. A stopped one only needs
            // starting, and a running one is left alone.
            var cyravexDb = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == "CyravexDatabase");
            if (cyravexDb == null)
            {
                var programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var dataPath = Path.Combine(programDataFolder, @"Cyravex\SilentInstall\cyravex_data");         
                ok = Util.InstallBuiltInDatabase(options.InstallPath, dataPath) == 0;        
            }
            else if (cyravexDb.Status == ServiceControllerStatus.Stopped)
            {
                var programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var postgresDataPath = Path.Combine(programDataFolder, @"Cyravex\SilentInstall\cyravex_data");

                ok = Util.StartCyravexDatabase(postgresDataPath) == 0;
            }
            else
            {
                Util.RecordLog("CyravexDatabase service already running");
            }

            // The conf is reset even when the database step failed, before 1 is returned below.
            var cyravexPath = Path.Combine(options.InstallPath, @"Monitor\Cyravex.conf");
            cyravexPath = Util.MoveCyravexFile(cyravexPath, options.InstallPath);
            Util.FillCyravexConf(cyravexPath, "", "", restoreInitConfig: true, singleDatabaseMode: false, options.Encryption);
            if (ok)
            {

                // No DatabaseType is written to the registry on this path.
                return Util.StartCyravexService(options);
            }

           

            return 1;
        }

   

        /// <summary>
        /// Tests the connection with the ValidateDatabaseConnect tool first; any non-zero exit from
        /// it is returned directly and the conf is not touched.
        /// </summary>
        static int BatCustomDatabaseRun(Options options)
        {
            Util.RecordLog("Bat uses custom database.");
            string ValidateDirPath = Path.Combine(options.InstallPath, @"Tools\ValidateDatabaseConnect");

            // Both values are passed Base64-encoded with -b, so quotes or spaces in the connection
            // string cannot break the quoted arguments.
            var ret = Util.RunProcess("dotnet", $"ValidateDatabaseConnect.dll -d \"{Util.ToBase64(options.DatabaseType)}\" -c \"{Util.ToBase64(options.ConnectionString)}\" -b", ValidateDirPath);
            if (ret != 0)
            {
                return ret;
            }

            ret = CustomDatabaseRun(options);

            return ret;
        }

     
        /// <summary>
        /// Shared by both custom-database paths: it backs up Cyravex.conf, writes the new database
        /// settings, starts the services and restores the backup if the start returns non-zero.
        /// </summary>
        static int CustomDatabaseRun(Options options)
        {
            int ret;

            var cyravexPath = Path.Combine(options.InstallPath, @"Monitor\Cyravex.conf");
            cyravexPath = Util.MoveCyravexFile(cyravexPath, options.InstallPath);
            var backupCyravexPath = Path.Combine(options.InstallPath, @"Monitor\CyravexBackup.conf");
            try
            {
                // An unsupported type returns before the backup is made, so Cyravex.conf stays exactly
                // as it was.
                var databaseType = Util.FormatDatabaseType(options.DatabaseType);
                if (databaseType == null)
                {
                    Util.RecordLog("Unsupported database type");
                    return 1;
                }
                Util.RecordLog("Begin back up cyravex.conf");
                // The backup must exist before FillCyravexConf overwrites the file. That lets a failed
                // service start restore the previous settings.
                File.Copy(cyravexPath, backupCyravexPath, true);
                Util.RecordLog("Success back up cyravex.conf ");

                Util.RecordLog("Begin fill cyravex.conf");
                // restoreInitConfig is false here, unlike the built-in paths, so the given type
                // and connection string are written.
                Util.FillCyravexConf(cyravexPath, databaseType, options.ConnectionString, false, options.SingleDatabaseMode, options.Encryption);
                Util.RecordLog("Success fill cyravex.conf");
                    

                ret = Util.StartCyravexService(options);
                if (ret == 0)
                {
                    Util.SaveInfoToRegister("DatabaseType", options.DatabaseType);
                    // The backup is removed on both branches, so CyravexBackup.conf only exists while
                    // a run is in progress or after an exception.
                    File.Delete(backupCyravexPath);
                }
                else
                {
                    Util.RecordLog("Begin revert fill cyravex.conf.");
                    // Copies the previous settings back so that a failed start leaves the earlier
                    // configuration in force.
                    File.Copy(backupCyravexPath, cyravexPath, true);
                    File.Delete(backupCyravexPath);
                    Util.RecordLog("Success revert fill cyravex.conf.");
                }
            }
            catch (Exception e)
            {
                // An exception after the fill leaves the filled Cyravex.conf in place with the
                // backup beside it, and the exit code is 1.
                Util.RecordLog("Start Cyravex exception. Exception message is " + e.Message);
                ret = 1;
            }
            return ret;
        }
    }
}
