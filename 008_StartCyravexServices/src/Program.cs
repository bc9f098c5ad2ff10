/*
 * Declares the command-line switches that the CommandLine parser binds into an Options instance
 * nested inside Program. Letter switches set database type, connection string, license key and
 * connection-string encryption. Hidden switches carry the install path, base64 and installer-run
 * flags and service account details, and stay out of the generated help text.
 */
using CommandLine;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using StartCyravexServices;

namespace StartCyravexServices
{
    internal class Program
    {
        public class Options
        {
            [Option('d', Required = false, HelpText = "(Required: false) Set database type. Support SQLServer, MySQL and PostgreSQL and Kingbase and DM. The default value is the built-in database type")]
            public string? DatabaseType { get; set; }

            [Option('c', Required = false, HelpText = "(Required: false) Set database connection string. The default value is the built-in database connection string")]
            public string? ConnectionString { get; set; }

            [Option('l', Required = false, HelpText = "(Required: false) Set license key. The default value the trial license key")]
            public string? LicenseKey { get; set; }

            /// <summary>
            /// Hidden options are still accepted when passed, but they are left off the help
            /// screen.
            /// </summary>
            [Option('p', Required = false, Hidden = true)]
            public string? InstallPath { get; set; }

            [Option('w', Required = false, Default = false, Hidden = true)]
            public bool WixRun { get; set; }

            [Option('b', Required = false, Default = false, Hidden = true)]
            public bool NeedConvertFromBase64 { get; set; }

            [Option('e', Required = false, Default = false, HelpText = "(Required: false) Whether to encrypt the database connection string")]
            public bool Encryption { get; set; }

            [Option("Server", Required = false, Default = false, Hidden = true)]
            public bool InstallServer { get; set; }

            /// <summary>
            /// The absent letter string options stay null, but the account name and password
            /// default to an empty string.
            /// </summary>
            [Option("ServiceAccountName", Required = false, Default = "", Hidden = true)]
            public string? ServiceAccountName { get; set; }

            [Option("ServiceAccountPassword", Required = false, Default = "", Hidden = true)]
            public string? ServiceAccountPassword { get; set; }

            /// <summary>
            /// Marked visible, so it shows in help, but it has no help text of its own.
            /// </summary>
            [Option("SingleDatabaseMode", Required = false, Default = false, Hidden = false)]
            public bool SingleDatabaseMode { get; set; }
        }
    }
}
