/*
 * Drops one database named in a connection string, choosing the provider from the first
 * command-line argument. Main checks the two arguments and hands the connection string to a
 * per-provider method. Each method reads the database name from the connection string, then
 * removes or replaces it so the connection opens elsewhere on the server. It escapes the name for
 * quoting and issues a drop. Main catches and prints any exception, so a failure never ends the
 * process abnormally.
 */
using MySql.Data.MySqlClient;
using Npgsql;
using Kdbndp;
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace RemoveCustomDatabase
{
	class Program
	{
		/// <summary>
		///     Drop database
		///     Usage for windows: 
		/// 		ArtifactTemplate-RemoveCustomDatabase.exe SqlServer "Data Source=10.5.1.157,1009;initial catalog=ArtifactTemplate_EF3_1_custom;user id=sa;password=<password>;Max Pool Size=512;Connect Timeout=300"
		///     Usage for liunx:
		/// 		dotnet ArtifactTemplate-RemoveCustomDatabase.dll SqlServer "Data Source=10.5.1.157,1009;initial catalog=ArtifactTemplate_EF3_1_custom;user id=sa;password=<password>;Max Pool Size=512;Connect Timeout=300"
		/// </summary>
		static void Main(string[] args)
		{
			// Anything other than exactly two arguments prints a message and exits without
			// touching a database.
			if (args.Length != 2)
			{
				Console.WriteLine("args length is not 2");
				return;
			}

			var databaseType = args[0];
			var connectionString = args[1];
			if (string.IsNullOrEmpty(databaseType) || string.IsNullOrEmpty(connectionString))
			{
				// An empty type or connection string returns silently, printing nothing.
				return;
			}
			try
			{
				// Matching is case-sensitive, and an unrecognised type matches no case yet still
				// reaches the success message below.
				switch (databaseType)
				{
					case "SqlServer":
						DropSqlServerDatabase(connectionString);
						break;
					case "MySql":
						DropMySqlDatabase(connectionString);
						break;
					case "Postgres":
						DropPostgresDatabase(connectionString);
						break;
					case "Oracle":
						Console.WriteLine("Database type is Oracle. No need delete");
						break;
					case "Kingbase":
						DropKingbaseDatabase(connectionString);
						break;
					case "DM":
						Console.WriteLine("Database type is DM. No need delete");
						break;
				}
				Console.WriteLine("Delete database success or operation success");
			}
			catch (Exception exception)
			{
				Console.WriteLine("Delete database fail. Exception message: " + exception.Message);
			}
		}

		internal static void DropSqlServerDatabase(string connectionString)
		{
			var builder = new SqlConnectionStringBuilder(connectionString);
			var databaseName = builder["Database"];
			// With the name removed, the connection opens on the login's default database; the
			// batch then switches to master before dropping.
			builder.Remove("Database");
			// Doubling each closing bracket keeps a name such as a]b intact as [a]]b] inside
			// bracket quoting.
			var quotedName = Convert.ToString(databaseName).Replace("]", "]]");

			using (var Conn = new SqlConnection(builder.ConnectionString))
			{
				Conn.Open();
				var cmd = Conn.CreateCommand();
				// SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other sessions,
				// since DROP DATABASE fails while the database is in use.
				cmd.CommandText = $@"USE master;
											ALTER DATABASE [{quotedName}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;
											Drop database [{quotedName}];";
				cmd.ExecuteNonQuery();
			}
		}

		internal static void DropMySqlDatabase(string connectionString)
		{
			var builder = new MySqlConnectionStringBuilder(connectionString);
			var databaseName = builder["Database"];
			builder.Remove("Database");
			var quotedName = Convert.ToString(databaseName).Replace("`", "``");

			using (var connection = new MySqlConnection(builder.ConnectionString))
			{
				connection.Open();
				var cmd = connection.CreateCommand();
				// IF EXISTS makes a missing schema a no-op instead of an error.
				cmd.CommandText = $"drop schema if exists `{quotedName}`";
				cmd.ExecuteNonQuery();
			}
		}

		internal static void DropPostgresDatabase(string connectionString)
		{
			var builder = new NpgsqlConnectionStringBuilder(connectionString);
			var databaseName = builder["Database"];
			builder.Remove("Database");
			// Two escapes are needed: doubled single quotes for the string literal in the session
			// filter, doubled double quotes for the identifier in DROP DATABASE.
			var literalName = Convert.ToString(databaseName).Replace("'", "''");
			var quotedName = Convert.ToString(databaseName).Replace("\"", "\"\"");

			using (var connection = new NpgsqlConnection(builder.ConnectionString))
			{
				connection.Open();

				//In higher version of PG, pg_stat_activity replaces procpid with pid
				try
				{
					// Other sessions on the target are terminated first, excluding this one via
					// pg_backend_pid, so the drop is not blocked by open connections.
					var cmd = connection.CreateCommand();
					cmd.CommandText =
						"SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE datname = '" + literalName + "' AND pid <> pg_backend_pid(); ";
					cmd.ExecuteNonQuery();
					cmd.Dispose();
				}
				catch
				{
					// SWALLOW
				}

				// The same query using the procpid column; the attempt whose column name the
				// server rejects is swallowed.
				try
				{
					var cmd = connection.CreateCommand();
					cmd.CommandText =
						"SELECT pg_terminate_backend(procpid) FROM pg_stat_activity WHERE datname = '" + literalName + "' AND procpid <> pg_backend_pid(); ";
					cmd.ExecuteNonQuery();
					cmd.Dispose();
				}
				catch
				{
					// SWALLOW
				}

				var cmd2 = connection.CreateCommand();
				cmd2.CommandText = $"DROP DATABASE \"{quotedName}\"";
				// There is no IF EXISTS here, so a missing database throws and Main prints the
				// failure message.
				cmd2.ExecuteNonQuery();
			}
		}

		internal static void DropKingbaseDatabase(string connectionString)
		{
			var builder = new KdbndpConnectionStringBuilder(connectionString);
			var databaseName = builder["Database"];
			builder["Database"] = "TEMPLATE1"; // MUST NOT DROP CONNECTION DATABASE
			var quotedName = Convert.ToString(databaseName).Replace("\"", "\"\"");

			using (var connection = new KdbndpConnection(builder.ConnectionString))
			{
				connection.Open();
				var cmd2 = connection.CreateCommand();
				// No sessions are terminated first on this path, and IF EXISTS lets a missing
				// database pass without error.
				cmd2.CommandText = $"DROP DATABASE IF EXISTS \"{quotedName}\"";
				cmd2.ExecuteNonQuery();
			}
		}
	}
}
