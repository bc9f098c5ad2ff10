/*
 * Declares the command-line options, read through the CommandLine library's Option attributes,
 * that name the database type and either a whole connection string or its parts: host, port,
 * credentials, database and Oracle service name, plus switches for integrated authentication, XML
 * escaping and base64 input and output.
 */
#pragma warning disable
namespace ValidateDatabaseConnect
{
    internal class Program
    {
        class Options
        {
            /// <summary>
            /// Only -d is required; every other option falls back to an empty string or false when
            /// omitted, so callers get empty text rather than null.
            /// </summary>
            [global::CommandLine.OptionAttribute('d', Required = true, HelpText = "Database type")]
            public string DatabaseType { get; set; }

            [global::CommandLine.OptionAttribute('c', Required = false, Default = "", HelpText = "Connection string")]
            public string ConnectionString { get; set; }

            [global::CommandLine.OptionAttribute('h', Required = false, Default = "", HelpText = "Host")]
            public string Host { get; set; }

            /// <summary>
            /// Port stays text, so no numeric range is checked at parse time; -P differs from -p,
            /// the password, only by letter case.
            /// </summary>
            [global::CommandLine.OptionAttribute('P', Required = false, Default = "", HelpText = "Port")]
            public string Port { get; set; }

            [global::CommandLine.OptionAttribute('i', Required = false, Default = false, HelpText = "SQLServer integrated authentication")]
            public bool IntegratedAuthentication { get; set; }

            [global::CommandLine.OptionAttribute('u', Required = false, Default = "", HelpText = "User name")]
            public string UserName { get; set; }

            [global::CommandLine.OptionAttribute('p', Required = false, Default = "", HelpText = "Password")]
            public string Password { get; set; }

            [global::CommandLine.OptionAttribute('D', Required = false, Default = "", HelpText = "Database name")]
            public string Database { get; set; }

            [global::CommandLine.OptionAttribute('s', Required = false, Default = "", HelpText = "Oracle's service name")]
            public string ServiceName { get; set; }

            [global::CommandLine.OptionAttribute('e', Required = false, Default = "", HelpText = "Extra options")]
            public string ExtraOptions { get; set; }

            [global::CommandLine.OptionAttribute('f', Required = false, Default = false, HelpText = "Escape XML key words")]
            public bool NeedEscapeXml { get; set; }

            /// <summary>
            /// -f and -b are plain switches: present means true, absent means false.
            /// </summary>
            [global::CommandLine.OptionAttribute('b', Required = false, Default = false, HelpText = "Receive and return base64 string")]
            public bool NeedConvertFromBase64 { get; set; }
        }
    }
}
