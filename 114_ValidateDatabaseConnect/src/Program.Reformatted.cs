/*
 * Command-line check of database settings. It parses the switches, can decode every string option
 * from base64, picks a test by database type, opens a connection and writes the connection string
 * to standard output when the test passes. Each test either uses the -c string as given or builds
 * one from host, port, user, password and the other switches, appending the extra options only in
 * the built case. Results reach the caller as exit codes with text on standard output: 0 with the
 * connection string, 1 with an error text, 2 from the MySQL packet-size check and 3 for a
 * PostgreSQL server older than 10.
 */
using System;
using CommandLine;
using Oracle.ManagedDataAccess.Client;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using Npgsql;
using Kdbndp;

namespace ValidateDatabaseConnect
{
    /// <summary>
    /// Every member is static, and the parsed options object is the only state handed from one step
    /// to the next.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Filled by the command-line parser from single-letter switches. Every string option
        /// defaults to an empty string rather than null, so the base64 decoding and the
        /// IsNullOrEmpty checks below see empty text for switches that were not given.
        /// </summary>
        private class Options
        {
            /// <summary>
            /// This switch is required, so parsing fails with exit code 1 when -d is missing.
            /// TestConnection matches the value without regard to case.
            /// </summary>
            [Option('d', Required = true, HelpText = "Database type")]
            public string DatabaseType { get; set; }

            /// <summary>
            /// When this is not empty, the tests use it unchanged and ignore every other connection
            /// switch, ExtraOptions included.
            /// </summary>
            [Option('c', Required = false, Default = "", HelpText = "Connection string")]
            public string ConnectionString { get; set; }

            [Option('h', Required = false, Default = "", HelpText = "Host")]
            public string Host { get; set; }

            /// <summary>
            /// The port is kept as text. Most tests parse it with int.Parse or uint.Parse, so a
            /// non-numeric value ends in the general catch with exit code 1. The SQL Server and
            /// Oracle tests paste it into their strings as is.
            /// </summary>
            [Option('P', Required = false, Default = "", HelpText = "Port")]
            public string Port { get; set; }

            /// <summary>
            /// Only the SQL Server test reads this switch, and when it is set the user name and
            /// password are not used.
            /// </summary>
            [Option('i', Required = false, Default = false, HelpText = "SQLServer integrated authentication")]
            public bool IntegratedAuthentication { get; set; }

            [Option('u', Required = false, Default = "", HelpText = "User name")]
            public string UserName { get; set; }

            [Option('p', Required = false, Default = "", HelpText = "Password")]
            public string Password { get; set; }

            /// <summary>
            /// Used by the SQL Server, MySQL and PostgreSQL tests. The DM and Oracle tests ignore
            /// it, and the Kingbase test always connects to TEMPLATE1 instead.
            /// </summary>
            [Option('D', Required = false, Default = "", HelpText = "Database name")]
            public string Database { get; set; }

            /// <summary>
            /// Only the Oracle test reads this, placing it in the SERVICE_NAME part of its data
            /// source.
            /// </summary>
            [Option('s', Required = false, Default = "", HelpText = "Oracle's service name")]
            public string ServiceName { get; set; }

            /// <summary>
            /// Appended to a built connection string after TestConnection has put a semicolon in
            /// front, so "Timeout=5" becomes ";Timeout=5".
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
        /// Returns the process exit code. The parser callbacks run synchronously and set exitCode
        /// through the closure before it is returned.
        /// </summary>
        private static int Main(string[] args)
        {
            try
            {
                // Sends the non-ASCII message texts and any connection string to the caller that
                // reads standard output as UTF-8.
                Console.OutputEncoding = System.Text.Encoding.UTF8;

                int exitCode = 0;

                CommandLine.Parser.Default.ParseArguments<Options>(args)
                    .WithParsed(opts =>
                    {
                        // With -b, every string option, DatabaseType included, must be valid
                        // base64. An invalid value throws FormatException, which reaches the outer
                        // catch and gives exit code 1.
                        if (opts.NeedConvertFromBase64)
                        {
                            ConvertArgs(opts);
                        }

                        exitCode = TestConnection(opts);
                    })
                    .WithNotParsed(errs =>
                    {
                        // Writes each parse error's ToString text with no separator, then sets
                        // exit code 1.
                        foreach (Error i in errs)
                        {
                            Console.Write(i);
                        }

                        exitCode = 1;
                    });

                return exitCode;
            }
            catch (Exception e)
            {
                // Catches exceptions raised outside the per-database handlers, such as base64
                // decoding errors from ConvertArgs.
                Console.Write("Run expection: " + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Decodes each string option in place as UTF-8 base64. Empty defaults decode to empty
        /// strings, so switches that were left out stay empty, and the boolean switches are
        /// untouched.
        /// </summary>
        private static void ConvertArgs(Options opts)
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
        /// Changes options.ExtraOptions before dispatching, so it must run only once per options
        /// object, or a second semicolon would be added. Returns the chosen test's exit code.
        /// </summary>
        private static int TestConnection(Options options)
        {
            // A builder's connection string has no trailing semicolon, so the separator is added
            // here once instead of in every test.
            if (!string.IsNullOrEmpty(options.ExtraOptions))
            {
                options.ExtraOptions = ";" + options.ExtraOptions;
            }

            // "PostgreSQL" and "postgres", for example, both lower to a case that reaches
            // TestConnectionPostgreSQL.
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
                    // Writes the same text as Message.UnsupportedDatabaseType.
                    Console.Write("数据库类型不支持");
                    return 1;
            }
        }

        /// <summary>
        /// Tests a DM server. It builds a string from host, user, password and an optional port,
        /// opens it and prints it on success; any exception writes
        /// Message.InvalidDatabaseConfiguration with the exception text and returns 1.
        /// </summary>
        private static int TestConnectionDM(Options options)
        {
            var connectionString = options.ConnectionString;

            try
            {
                if (string.IsNullOrEmpty(connectionString))
                {
                    Dm.DmConnectionStringBuilder connectionStringBuilder = new Dm.DmConnectionStringBuilder();

                    connectionStringBuilder.Server = options.Host;
                    connectionStringBuilder.User = options.UserName;
                    connectionStringBuilder.Password = options.Password;

                    // Without -P the builder's port is left unset. A non-numeric port throws
                    // FormatException, which the general catch reports.
                    if (!string.IsNullOrEmpty(options.Port))
                    {
                        connectionStringBuilder.Port = int.Parse(options.Port);
                    }

                    connectionString = connectionStringBuilder.ConnectionString + options.ExtraOptions;
                }

                // Opening the connection is the whole test, and disposing closes it again before
                // the method returns.
                using (var conn = new Dm.DmConnection(connectionString))
                {
                    conn.Open();

                    // This runs only after a successful Open, so the caller receives a connection
                    // string only for working settings, escaped or encoded as -f and -b ask.
                    Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                    return 0;
                }
            }
            catch (Dm.DmException dmException)
            {
                // Driver errors and all other exceptions are reported the same way: the fixed
                // message, a CRLF, the exception text and exit code 1.
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + dmException.Message);
                return 1;
            }
            catch (Exception e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Tests a PostgreSQL server. It connects, reads server_version and rejects major versions
        /// below 10 with exit code 3, and a server that reports the requested database as missing
        /// still counts as success.
        /// </summary>
        private static int TestConnectionPostgreSQL(Options options)
        {
            // Declared outside the try so the PostgresException handler can print the same string.
            var connectionString = options.ConnectionString;

            try
            {
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new NpgsqlConnectionStringBuilder
                    {
                        Host = options.Host,
                        Username = options.UserName,
                        Password = options.Password
                    };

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
                        // SHOW returns a single row with one text column, so one Read and column 0
                        // are enough.
                        cmd.CommandText = "show server_version";
                        using (var r = cmd.ExecuteReader())
                        {
                            r.Read();

                            string version = r.GetString(0);
                            int major;

                            if (!string.IsNullOrEmpty(version))
                            {
                                // Only the text before the first dot is parsed. "9.6.24" gives 9,
                                // which is below 10, so the result is exit code 3, while "14.2"
                                // gives 14 and passes. A first part that is not a number, such as
                                // "16beta1", skips the check and passes.
                                if (int.TryParse(version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0], out major))
                                {
                                    if (major < 10)
                                    {
                                        // Unlike the other outputs, WriteLine adds a line break
                                        // after the message.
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
            catch (PostgresException postgresException)
            {
                // SQLSTATE 3D000 is PostgreSQL's invalid_catalog_name, raised when the database
                // named in the string does not exist.
                const string DB_NOT_EXIST = "3D000";
                // A missing database is accepted: the server answered, so the string is printed
                // and exit code 0 is returned.
                if (postgresException.SqlState == DB_NOT_EXIST)
                {
                    Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                    return 0;
                }

                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + postgresException.Message);
                return 1;

            }
            catch (Exception e)
            {
                Console.Write(Message.InvalidDatabaseConfiguration + "\r\n" + e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Tests a MySQL server and also requires its global max_allowed_packet to be at least 300
        /// MB. It returns 2 when the value is smaller or does not read as a number.
        /// </summary>
        private static int TestConnectionMySQL(Options options)
        {
            // Declared outside the try so the finally block can close and dispose it whichever way
            // the method returns.
            MySqlConnection conn = null;

            try
            {
                var connectionString = options.ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new MySqlConnectionStringBuilder
                    {
                        Server = options.Host,
                        UserID = options.UserName,
                        Password = options.Password
                    };

                    if (!string.IsNullOrEmpty(options.Port))
                    {
                        connectionStringBuilder.Port = uint.Parse(options.Port);
                    }

                    if (!string.IsNullOrEmpty(options.Database))
                    {
                        connectionStringBuilder.Database = options.Database;
                    }

                    // Only a built string gets ExtraOptions; a -c string is used unchanged.
                    connectionString = connectionStringBuilder.ConnectionString + options.ExtraOptions;
                }

                conn = new MySqlConnection(connectionString);
                conn.Open();

                var cmd = conn.CreateCommand();

                // The result row has two columns, Variable_name and Value, so the value is read
                // from column 1.
                cmd.CommandText = @"SHOW GLOBAL VARIABLES LIKE 'max_allowed_packet'";
                using (var r = cmd.ExecuteReader())
                {
                    r.Read();

                    string value = r.GetString(1);
                    // 300 * 1024 * 1024 is 314572800 bytes. A value of 67108864 (64 MB) fails the
                    // check and gives exit code 2, and a value that does not parse as an int also
                    // gives 2.
                    if (int.TryParse(value, out int v))
                    {
                        // 大于300MB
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

                // Reached only after the packet-size check has passed.
                Util.ConsoleConnectionString(options.NeedEscapeXml, options.NeedConvertFromBase64, connectionString);

                return 0;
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
            finally
            {
                // Runs on every way out of the method, including the early returns with code 2.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Tests a SQL Server instance using either Windows integrated security or a user name and
        /// password.
        /// </summary>
        private static int TestConnectionSQLServer(Options options)
        {
            try
            {
                var connectionString = options.ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new SqlConnectionStringBuilder();

                    // SQL Server takes the port after a comma in the server name. Host "db1" with
                    // port "1433" becomes "db1,1433", and without -P only the host is used.
                    connectionStringBuilder["Server"] = options.Host + (string.IsNullOrEmpty(options.Port) ? "" : "," + options.Port);

                    // With integrated security, -u and -p are not used.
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
        /// Tests an Oracle server through a TCP descriptor built from host, port and service name;
        /// the Database switch is not used.
        /// </summary>
        private static int TestConnectionOracle(Options options)
        {
            try
            {
                var connectionString = options.ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    var connectionStringBuilder = new OracleConnectionStringBuilder();

                    connectionStringBuilder.UserID = options.UserName;
                    connectionStringBuilder.Password = options.Password;

                    // For host db1, port 1521 and service ORCL, the data source is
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
        /// Tests a Kingbase server. With built settings it connects to the TEMPLATE1 database,
        /// ignoring -D, and prints the string after the database is cleared.
        /// </summary>
        private static int TestConnectionKingbase(Options options)
        {
            try
            {
                if (string.IsNullOrEmpty(options.ConnectionString))
                {
                    // The port is parsed with no emptiness check, so an empty or non-numeric -P
                    // throws FormatException here and the general catch returns 1.
                    var csb = new KdbndpConnectionStringBuilder
                    {
                        Username = options.UserName,
                        Password = options.Password,
                        Host = options.Host,
                        Port = int.Parse(options.Port),
                        Database = "TEMPLATE1"
                    };

                    using (var conn = new KdbndpConnection(csb.ConnectionString + options.ExtraOptions))
                    {
                        conn.Open();

                        // Clears the TEMPLATE1 database used for the test before the string is
                        // rebuilt and printed.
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
