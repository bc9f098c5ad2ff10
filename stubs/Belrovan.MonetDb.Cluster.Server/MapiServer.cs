// Stand-in for MonetDB's own listener (MonetDB is not packaged here): answers the MAPI protocol as
// the MonetDB provider (030) speaks it, over blocks of at most 8190 bytes each with a two-byte
// header. Login is the challenge/response with the password of the PostgreSQL account the node
// drives; "s" messages are SQL run on that PostgreSQL as the node's loads are, answered as result
// sets (&1, later blocks through "Xexport"), update counts (&2) or schema changes (&3); "X"
// control commands (reply_size, export, close, others ignored) are answered with the prompt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;

namespace Belrovan.MonetDb.Cluster.Server
{
    internal sealed class MapiServer : IDisposable
    {
        private const int Block = 8 * 1024 - 2;

        private readonly NpgsqlConnectionStringBuilder _postgres;
        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        public MapiServer(string postgresConnectionString, string host, int port)
        {
            _postgres = new NpgsqlConnectionStringBuilder(postgresConnectionString) { SearchPath = "\"$user\", public, sys" };
            _listener = new TcpListener(Dns.GetHostAddresses(host)[0], port);
            _listener.Start();
            var bound = ((IPEndPoint)_listener.LocalEndpoint).Port;
            // The MonetDB connection string in the form the MonetDB provider (030) reads it.
            ConnectionString = $"Host={host};Port={bound};Database={_postgres.Database};Username={_postgres.Username};Password={_postgres.Password}";
            Task.Run(AcceptAsync);
        }

        public string ConnectionString { get; }

        private async Task AcceptAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(_stop.Token).ConfigureAwait(false);
                }
                catch (Exception) when (_stop.IsCancellationRequested)
                {
                    return;
                }
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    var salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
                    await WriteAsync(stream, $"{salt}:mserver:9:SHA512,SHA256,SHA1,MD5:LIT:SHA512:\n").ConfigureAwait(false);
                    var login = await ReadAsync(stream).ConfigureAwait(false);
                    if (login == null)
                    {
                        return;
                    }
                    if (!CheckLogin(login.Trim(), salt))
                    {
                        await WriteAsync(stream, "!InvalidCredentialsException:checkCredentials:invalid credentials\n").ConfigureAwait(false);
                        return;
                    }
                    await using var session = new Session(new NpgsqlConnection(_postgres.ConnectionString));
                    await session.Connection.OpenAsync(_stop.Token).ConfigureAwait(false);
                    await WriteAsync(stream, "").ConfigureAwait(false);
                    string message;
                    while ((message = await ReadAsync(stream).ConfigureAwait(false)) != null)
                    {
                        await WriteAsync(stream, await session.AnswerAsync(message, _stop.Token).ConfigureAwait(false)).ConfigureAwait(false);
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// "LIT:user:{ALGO}hash:sql:database:", the hash being ALGO(hex(SHA512(password)) + salt).
        /// </summary>
        private bool CheckLogin(string login, string salt)
        {
            var parts = login.Split(':');
            if (parts.Length < 5 || parts[1] != _postgres.Username || (parts[4].Length > 0 && parts[4] != _postgres.Database))
            {
                return false;
            }
            var close = parts[2].IndexOf('}');
            if (!parts[2].StartsWith("{") || close < 0)
            {
                return false;
            }
            var password = Convert.ToHexString(SHA512.HashData(Encoding.UTF8.GetBytes(_postgres.Password ?? ""))).ToLowerInvariant();
            var data = Encoding.UTF8.GetBytes(password + salt);
            byte[] expected = parts[2].Substring(1, close - 1) switch
            {
                "SHA512" => SHA512.HashData(data),
                "SHA256" => SHA256.HashData(data),
                "SHA1" => SHA1.HashData(data),
                "MD5" => MD5.HashData(data),
                _ => null
            };
            return expected != null && Convert.ToHexString(expected).Equals(parts[2].Substring(close + 1), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>One message: blocks up to the one whose header carries the last-block bit.</summary>
        private static async Task<string> ReadAsync(Stream stream)
        {
            var message = new MemoryStream();
            var header = new byte[2];
            while (true)
            {
                if (!await ReadFullyAsync(stream, header).ConfigureAwait(false))
                {
                    return null;
                }
                var value = header[0] | (header[1] << 8);
                var block = new byte[value >> 1];
                if (!await ReadFullyAsync(stream, block).ConfigureAwait(false))
                {
                    return null;
                }
                message.Write(block);
                if ((value & 1) == 1)
                {
                    return Encoding.UTF8.GetString(message.ToArray());
                }
            }
        }

        private static async Task<bool> ReadFullyAsync(Stream stream, byte[] buffer)
        {
            var got = 0;
            while (got < buffer.Length)
            {
                var n = await stream.ReadAsync(buffer, got, buffer.Length - got).ConfigureAwait(false);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }

        private static async Task WriteAsync(Stream stream, string message)
        {
            var bytes = Encoding.UTF8.GetBytes(message);
            var offset = 0;
            do
            {
                var size = Math.Min(Block, bytes.Length - offset);
                var last = offset + size == bytes.Length;
                var value = (size << 1) | (last ? 1 : 0);
                await stream.WriteAsync(new[] { (byte)(value & 0xFF), (byte)(value >> 8) }).ConfigureAwait(false);
                await stream.WriteAsync(bytes.AsMemory(offset, size)).ConfigureAwait(false);
                offset += size;
            } while (offset < bytes.Length);
            await stream.FlushAsync().ConfigureAwait(false);
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }

        /// <summary>
        /// One client connection: its PostgreSQL connection, its reply size and the rows of the
        /// result sets it has not fetched whole yet.
        /// </summary>
        private sealed class Session : IAsyncDisposable
        {
            private readonly Dictionary<int, (int columns, List<string> rows)> _results = new Dictionary<int, (int, List<string>)>();
            private int _replySize = -1;
            private int _nextId;

            public Session(NpgsqlConnection connection) => Connection = connection;

            public NpgsqlConnection Connection { get; }

            public async Task<string> AnswerAsync(string message, CancellationToken token)
            {
                if (message.StartsWith('s'))
                {
                    try
                    {
                        return await QueryAsync(message.Substring(1).TrimEnd(';', ' ', '\t', '\r', '\n'), token).ConfigureAwait(false);
                    }
                    catch (Exception e) when (!(e is OperationCanceledException))
                    {
                        var state = e is PostgresException pg ? pg.SqlState : "42000";
                        return $"!{state}!{e.Message.Replace('\n', ' ')}\n";
                    }
                }
                var command = message.StartsWith('X') ? message.Substring(1).Trim().Split(' ') : new[] { "" };
                switch (command[0])
                {
                    case "reply_size":
                        _replySize = int.Parse(command[1], CultureInfo.InvariantCulture);
                        return "";
                    case "export":
                        var id = int.Parse(command[1], CultureInfo.InvariantCulture);
                        var offset = int.Parse(command[2], CultureInfo.InvariantCulture);
                        if (!_results.TryGetValue(id, out var result))
                        {
                            return $"!42000!no such result set: {id}\n";
                        }
                        var rows = result.rows.Skip(offset).Take(int.Parse(command[3], CultureInfo.InvariantCulture)).ToList();
                        return $"&6 {id} {result.columns} {rows.Count} {offset}\n" + string.Concat(rows);
                    case "close":
                        _results.Remove(int.Parse(command[1], CultureInfo.InvariantCulture));
                        return "";
                    default:
                        return "";
                }
            }

            private async Task<string> QueryAsync(string sql, CancellationToken token)
            {
                var answer = new StringBuilder();
                await using var cmd = new NpgsqlCommand(MonetDbStore.TranslateFunctions(MonetDbBinaryCopy.TranslateColumnTypes(sql)), Connection);
                await using var reader = await cmd.ExecuteReaderAsync(token).ConfigureAwait(false);
                var any = false;
                do
                {
                    if (reader.FieldCount == 0)
                    {
                        continue;
                    }
                    any = true;
                    var rows = new List<string>();
                    while (await reader.ReadAsync(token).ConfigureAwait(false))
                    {
                        rows.Add("[ " + string.Join(",\t", Enumerable.Range(0, reader.FieldCount).Select(i => Value(reader, i))) + "\t]\n");
                    }
                    var columns = Enumerable.Range(0, reader.FieldCount).ToArray();
                    var first = _replySize > 0 ? Math.Min(_replySize, rows.Count) : rows.Count;
                    var id = ++_nextId;
                    if (first < rows.Count)
                    {
                        _results[id] = (columns.Length, rows);
                    }
                    answer.Append($"&1 {id} {rows.Count} {columns.Length} {first}\n");
                    answer.Append("% " + string.Join(",\t", columns.Select(_ => "sys.result")) + " # table_name\n");
                    answer.Append("% " + string.Join(",\t", columns.Select(reader.GetName)) + " # name\n");
                    answer.Append("% " + string.Join(",\t", columns.Select(i => TypeName(reader.GetDataTypeName(i)))) + " # type\n");
                    answer.Append("% " + string.Join(",\t", columns.Select(_ => "0")) + " # length\n");
                    answer.Append(string.Concat(rows.Take(first)));
                } while (await reader.NextResultAsync(token).ConfigureAwait(false));
                if (!any)
                {
                    answer.Append(reader.RecordsAffected >= 0 ? $"&2 {reader.RecordsAffected} -1\n" : "&3\n");
                }
                return answer.ToString();
            }

            /// <summary>The column type under the name MonetDB gives it.</summary>
            private static string TypeName(string postgresType) => postgresType switch
            {
                "boolean" => "boolean",
                "smallint" => "smallint",
                "integer" => "int",
                "bigint" => "bigint",
                "real" => "real",
                "double precision" => "double",
                "date" => "date",
                "timestamp without time zone" => "timestamp",
                "timestamp with time zone" => "timestamptz",
                "character varying" => "varchar",
                "uuid" => "uuid",
                "json" => "json",
                _ when postgresType.StartsWith("numeric") => "decimal",
                _ when postgresType.StartsWith("character varying") => "varchar",
                _ => "clob"
            };

            /// <summary>A value as MonetDB writes it in a tuple line: strings quoted and escaped.</summary>
            private static string Value(NpgsqlDataReader reader, int i)
            {
                if (reader.IsDBNull(i))
                {
                    return "NULL";
                }
                switch (reader.GetValue(i))
                {
                    case bool b:
                        return b ? "true" : "false";
                    case DateTime d:
                        return reader.GetDataTypeName(i) == "date" ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
                    case IFormattable number when !(number is DateTimeOffset):
                        return number.ToString(null, CultureInfo.InvariantCulture);
                    case var other:
                        var text = Convert.ToString(other, CultureInfo.InvariantCulture);
                        return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\t", "\\t").Replace("\r", "\\r") + "\"";
                }
            }

            public ValueTask DisposeAsync() => Connection.DisposeAsync();
        }
    }
}
