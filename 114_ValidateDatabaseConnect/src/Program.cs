/*
 * Checks database settings given on the command line. It parses the switches, can decode all
 * string options from base64, chooses a test by database type, opens a connection and prints the
 * connection string when the test passes. A test either takes the -c string unchanged or builds
 * one from host, port, credentials and the other switches, adding extra options only to a built
 * string. The caller learns the result from the exit code and standard output: 0 with the
 * connection string, 1 with an error text, 2 from the MySQL packet-size check, 3 for a PostgreSQL
 * server older than 10.
 */
using System;
using System.Data.SqlClient;
using CommandLine;
using Kdbndp;
using MySql.Data.MySqlClient;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace ValidateDatabaseConnect
{
    /// <summary>
    /// All members are static, and the parsed options object is the only state passed between
    /// steps.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Bound by the command-line parser from single-letter switches. String options default to
        /// empty text rather than null, which keeps base64 decoding and the IsNullOrEmpty checks
        /// working for switches that were left out.
        /// </summary>
        private class Options
        {
            /// <summary>
            /// Required, so a missing -d fails parsing with exit code 1. The value is compared
            /// after lowercasing.
            /// </summary>
            [Option('d', Required = true, HelpText = "Database type")]
            public string DatabaseType { get; set; }

            /// <summary>
            /// A non-empty value is used as is, and every other connection switch, ExtraOptions
            /// included, is then ignored.
            /// </summary>
            [Option('c', Required = false, Default = "", HelpText = "Connection string")]
            public string ConnectionString { get; set; }

            [Option('h', Required = false, Default = "", HelpText = "Host")]
            public string Host { get; set; }

            /// <summary>
            /// Stays text. The DM, PostgreSQL, MySQL and Kingbase tests parse it, so a non-numeric
            /// value ends in their general catch with exit code 1. SQL Server and Oracle insert it
            /// unparsed.
            /// </summary>
            [Option('P', Required = false, Default = "", HelpText = "Port")]
            public string Port { get; set; }

            /// <summary>
            /// Read only by the SQL Server test, where it takes the place of the user name and
            /// password.
            /// </summary>
            [Option('i', Required = false, Default = false, HelpText = "SQLServer integrated authentication")]
            public bool IntegratedAuthentication { get; set; }

            [Option('u', Required = false, Default = "", HelpText = "User name")]
            public string UserName { get; set; }

            [Option('p', Required = false, Default = "", HelpText = "Password")]
            public string Password { get; set; }

            /// <summary>
            /// The SQL Server, MySQL and PostgreSQL tests use this, while DM and Oracle ignore it
            /// and Kingbase always opens TEMPLATE1.
            /// </summary>
            [Option('D', Required = false, Default = "", HelpText = "Database name")]
            public string Database { get; set; }

            /// <summary>
            /// Only the Oracle test uses this, as the SERVICE_NAME in its descriptor.
            /// </summary>
            [Option('s', Required = false, Default = "", HelpText = "Oracle's service name")]
            public string ServiceName { get; set; }

            /// <summary>
            /// TestConnection puts a semicolon in front of this before it is appended to a built
            /// string: "Timeout=5" becomes ";Timeout=5".
            /// </summary>
            [Option('e', Required = false, Default = "", HelpText = "Extra options")]
            public string ExtraOptions { get; set; }

            /// <summary>
            /// Whether to escape XML key words
            /// </summary>
            [Option('f', Required = false, Default = false, HelpText = "Escape XML key words")]
            public bool NeedEscapeXml { get; set; }

            /// <summary>
            /// Must receive and return base64 string, so as to avoid special characters problem
            /// </summary>
            [Option('b', Required = false, Default = false, HelpText = "Receive and return base64 string")]
            public bool NeedConvertFromBase64 { get; set; }
        }

        /// <summary>
        /// Produces the exit code. The parser callbacks run synchronously and store their result in
        /// exitCode through the closure.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                // Makes the non-ASCII message texts and connection strings reach a caller reading
                // standard output as UTF-8.
                Console.OutputEncoding = System.Text.Encoding.UTF8;

                int exitCode = 0;

                CommandLine.Parser.Default.ParseArguments<Options>(args)
                        .WithParsed(opts =>
                                    {
                                        // With -b, every string option, including the database
                                        // type, has to be valid base64. Bad input throws
                                        // FormatException, which the outer catch turns into exit
                                        // code 1.
                                        if (opts.NeedConvertFromBase64)
                                        {
                                            ConvertArgs(opts);
                                        }

                                        exitCode = TestConnection(opts);
                                    })
                        .WithNotParsed(errs =>
                                       {
                                           // Each parse error is written through its ToString text
                                           // with no separator, and the exit code becomes 1.
                                           foreach (var i in errs)
                                           {
                                               Console.Write(i);
                                           }

                                           exitCode = 1;
                                       });

                return exitCode;
            }
            catch (Exception e)
            {
                // Covers exceptions outside the per-database handlers, such as decoding failures
                // in ConvertArgs.
                Console.Write("Run expection: " + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Decodes every string option in place from UTF-8 base64. Empty defaults stay empty, and
        /// the boolean switches are left alone.
        /// </summary>
        static void ConvertArgs(Options opts)
        {
            opts.DatabaseType = Util.ConvertFromBase64(opts.DatabaseType);
            opts.ConnectionString = Util.ConvertFromBase64(opts.ConnectionString);
            opts.Host = Util.ConvertFromBase64(opts.Host);
            opts.Port = Util.ConvertFromBase64(opts.Port);
            opts.UserName = Util.ConvertFromBase64(opts.UserName);
            opts.Password = Util.ConvertFromBase64(opts.Password);
            opts.Database = Util.ConvertFromBase64(opts.Database);
            opts.ServiceName = Util.ConvertFromBase64(opts.ServiceName);
            opts.ExtraOptions = Util.ConvertFromBase64(opts.ExtraOptions);
        }

        /// <summary>
        /// Changes options.ExtraOptions before dispatching, so calling it twice on the same object
        /// would add a second semicolon. Returns the exit code of the chosen test.
        /// </summary>
        static int TestConnection(Options options)
        {
            // A builder's connection string does not end in a semicolon, so the separator is added
            // once here for every test.
            if (!string.IsNullOrEmpty(options.ExtraOptions))
            {
                options.ExtraOptions = ";" + options.ExtraOptions;
            }

            // Lowercasing lets "MySQL", "mysql" and "MYSQL" all reach the same case.
            switch (options.DatabaseType.ToLower())
            {
                case "sqlserver":
                case "ms sql server":
                case "microsoft sql server":
                    return TestConnectionSQLServer(options);
                case "mysql":
                    return TestConnectionMySQL(options);
                case "postgres":
                case "postgresql":
                    return TestConnectionPostgreSQL(options);
                case "oracle":
                    return TestConnectionOracle(options);
                case "kingbase":
                    return TestConnectionKingbase(options);
                case "dm":
                    return TestConnectionDM(options);
                default:
                    // Any other type is reported with exit code 1 before a connection is tried.
                    Console.Write(Message.UnsupportedDatabaseType);
                    return 1;
            }
        }

        /// <summary>
        /// Tests a DM server. Host, user, password and an optional port make the string, Database
        /// is not used, and success prints the string with exit code 0.
        /// </summary>
        static int TestConnectionDM(Options options)
        {
            var connectionString = options.ConnectionString;

            try
            {
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new Dm.DmConnectionStringBuilder();

                    connectionStringBuilder.Server = options.Host;
                    connectionStringBuilder.User = options.UserName;
                    connectionStringBuilder.Password = options.Password;

                    // With no -P the builder's port stays unset, and text that is not a number
                    // throws FormatException into the general catch.
                    if (!string.IsNullOrEmpty(options.Port))
                    {
                        connectionStringBuilder.Port = int.Parse(options.Port);
                    }

                    connectionString = connectionStringBuilder.ConnectionString + options.ExtraOptions;
                }

                // The test is simply whether Open succeeds, and disposal closes the connection
                // before the method returns.
                using (var conn = new Dm.DmConnection(connectionString))
                {
                    conn.Open();

                    // Reached only after Open has succeeded, so only working settings are printed,
                    // formatted according to -f and -b.
                    Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                    return 0;
                }
            }
            catch (Dm.DmException e)
            {
                // Driver exceptions and all others give the same output: the fixed message, CRLF,
                // the exception text and exit code 1.
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
            catch (Exception e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Tests a PostgreSQL server. It returns 3 for a major version below 10 and 0 when the
        /// server reports that the requested database does not exist.
        /// </summary>
        static int TestConnectionPostgreSQL(Options options)
        {
            // Declared before the try so the PostgresException handler can print it too.
            var connectionString = options.ConnectionString;

            try
            {
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new NpgsqlConnectionStringBuilder();

                    connectionStringBuilder.Host = options.Host;
                    connectionStringBuilder.Username = options.UserName;
                    connectionStringBuilder.Password = options.Password;

                    if (!string.IsNullOrEmpty(options.Port))
                    {
                        connectionStringBuilder.Port = int.Parse(options.Port);
                    }

                    if (!string.IsNullOrEmpty(options.Database))
                    {
                        connectionStringBuilder.Database = options.Database;
                    }

                    connectionString = connectionStringBuilder.ConnectionString + options.ExtraOptions;
                }

                using (var conn = new NpgsqlConnection(connectionString))
                {
                    conn.Open();

                    using (var cmd = conn.CreateCommand())
                    {
                        // The SHOW result is one row with a single text column, so it is read with
                        // one Read and column 0.
                        cmd.CommandText = "show server_version";
                        using (var r = cmd.ExecuteReader())
                        {
                            r.Read();

                            var version = r.GetString(0);
                            int major;

                            if (!string.IsNullOrEmpty(version))
                            {
                                // The major version is the text before the first dot. "9.6.24"
                                // gives 9 and exit code 3, and "13.4" gives 13 and passes. When
                                // that text is not a number, as in "16beta1", the check is
                                // skipped.
                                if (int.TryParse(version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0], out major))
                                {
                                    if (major < 10)
                                    {
                                        // WriteLine ends this message with a line break, which the
                                        // other outputs do not add.
                                        Console.WriteLine(Message.UnsupportedPostgreSQLVersion);
                                        return 3;
                                    }
                                }
                            }

                            Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                            return 0;
                        }
                    }
                }
            }
            catch (PostgresException e)
            {
                // InvalidCatalogName is SQLSTATE 3D000, meaning the named database does not exist;
                // the server answered, so this is still printed as success.
                if (e.SqlState == PostgresErrorCodes.InvalidCatalogName)
                {
                    Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                    return 0;
                }

                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
            catch (Exception e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Tests a MySQL server and requires the global max_allowed_packet to be at least 300 MB.
        /// It returns exit code 2 when the value is smaller or not a number.
        /// </summary>
        static int TestConnectionMySQL(Options options)
        {
            try
            {
                var connectionString = options.ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new MySqlConnectionStringBuilder();

                    connectionStringBuilder.Server = options.Host;
                    connectionStringBuilder.UserID = options.UserName;
                    connectionStringBuilder.Password = options.Password;

                    if (!string.IsNullOrEmpty(options.Port))
                    {
                        connectionStringBuilder.Port = uint.Parse(options.Port);
                    }

                    if (!string.IsNullOrEmpty(options.Database))
                    {
                        connectionStringBuilder.Database = options.Database;
                    }

                    // Extra options are only added to a built string; a -c string is kept as
                    // given.
                    connectionString = connectionStringBuilder.ConnectionString + options.ExtraOptions;
                }

                using (var conn = new MySqlConnection(connectionString))
                {
                    conn.Open();

                    var cmd = conn.CreateCommand();

                    // MySQL answers with two columns, Variable_name and Value, so column 1 holds
                    // the number.
                    cmd.CommandText = "SHOW GLOBAL VARIABLES LIKE 'max_allowed_packet'";
                    using (var r = cmd.ExecuteReader())
                    {
                        r.Read();

                        var value = r.GetString(1);
                        // The limit is 300 * 1024 * 1024 = 314572800 bytes. A server at 67108864
                        // (64 MB) gets exit code 2, and so does a value that is not an int.
                        if (int.TryParse(value, out var v))
                        {
                            // Max value greater than 300 MB
                            if (v < 300 * 1024 * 1024)
                            {
                                Console.Write($"Please set the Mysql variables 'max_allowed_packet' is no less than 300MB. The current value is {value}Byte");
                                return 2;
                            }
                        }
                        else
                        {
                            Console.Write($"Cannot get the value of Mysql variables 'max_allowed_packet'.");

                            return 2;
                        }
                    }

                    // Reached only when the packet size is large enough.
                    Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                    return 0;
                }
            }
            catch (MySqlException e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
            catch (Exception e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Tests a SQL Server instance with Windows integrated security or with a user name and
        /// password.
        /// </summary>
        static int TestConnectionSQLServer(Options options)
        {
            try
            {
                var connectionString = options.ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new SqlConnectionStringBuilder();

                    // The port goes after a comma in the server name: "db1" and "1433" give
                    // "db1,1433", and with no -P the host stands alone.
                    connectionStringBuilder["Server"] = options.Host + (string.IsNullOrEmpty(options.Port) ? "" : "," + options.Port);

                    // Integrated security leaves -u and -p unused.
                    if (options.IntegratedAuthentication)
                    {
                        connectionStringBuilder.IntegratedSecurity = true;
                    }
                    else
                    {
                        connectionStringBuilder["User Id"] = options.UserName;
                        connectionStringBuilder["Pwd"] = options.Password;
                    }

                    if (!string.IsNullOrEmpty(options.Database))
                    {
                        connectionStringBuilder["Database"] = options.Database;
                    }

                    connectionString = connectionStringBuilder.ConnectionString + options.ExtraOptions;
                }

                using (var conn = new SqlConnection(connectionString))
                {
                    conn.Open();

                    Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                    return 0;
                }
            }
            catch (SqlException e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
            catch (Exception e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Tests an Oracle server through a TCP descriptor made from host, port and service name,
        /// without using -D.
        /// </summary>
        static int TestConnectionOracle(Options options)
        {
            try
            {
                var connectionString = options.ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new OracleConnectionStringBuilder();

                    connectionStringBuilder.UserID = options.UserName;
                    connectionStringBuilder.Password = options.Password;

                    // Host db1, port 1521 and service ORCL give
                    // (DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST='db1')(PORT=1521))(CONNECT_DATA=(SERVICE_NAME='ORCL'))).
                    connectionStringBuilder.DataSource = $"(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST='{options.Host}')(PORT={options.Port}))(CONNECT_DATA=(SERVICE_NAME='{options.ServiceName}')))";

                    connectionString = connectionStringBuilder.ConnectionString + options.ExtraOptions;
                }

                using (var conn = new OracleConnection(connectionString))
                {
                    conn.Open();

                    Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                    return 0;
                }
            }
            catch (OracleException e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
            catch (Exception e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Tests a Kingbase server. Built settings connect to TEMPLATE1, ignoring -D, and the
        /// string is printed only after that database is cleared.
        /// </summary>
        static int TestConnectionKingbase(Options options)
        {
            try
            {
                if (string.IsNullOrEmpty(options.ConnectionString))
                {
                    // Port is parsed without a check for empty text, so an empty or non-numeric -P
                    // throws FormatException and the general catch returns 1.
                    var csb = new KdbndpConnectionStringBuilder
                              {
                                  Username = options.UserName,
                                  Password = options.Password,
                                  Host = options.Host,
                                  Port = int.Parse(options.Port),
                                  Database = "TEMPLATE1",
                              };

                    using (var conn = new KdbndpConnection(csb.ConnectionString + options.ExtraOptions))
                    {
                        conn.Open();

                        // Removes the TEMPLATE1 database used for the test before the string is
                        // rebuilt for output.
                        csb.Database = null;

                        Util.ConsoleConnectionString(options.NeedEscapeXml,
                                                     options.NeedConvertFromBase64,
                                                     csb.ConnectionString + options.ExtraOptions);

                        return 0;
                    }
                }

                // A -c string is opened and printed exactly as it was passed.
                using (var conn = new KdbndpConnection(options.ConnectionString))
                {
                    conn.Open();

                    Util.ConsoleConnectionString(options.NeedEscapeXml,
                                                 options.NeedConvertFromBase64,
                                                 options.ConnectionString);

                    return 0;
                }
            }
            catch (KingbaseException e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
            catch (Exception e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
        }
    }
}
