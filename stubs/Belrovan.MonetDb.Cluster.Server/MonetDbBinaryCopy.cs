// Stand-in for the MonetDB SQL dialect the COT manager sends: MonetDB column types in DDL become
// PostgreSQL ones, and COPY BINARY INTO reads MonetDB's binary column files (one per table column,
// in table order) and loads their rows through PostgreSQL's binary COPY.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using NpgsqlTypes;

namespace Belrovan.MonetDb.Cluster.Server
{
    internal static class MonetDbBinaryCopy
    {
        private static readonly Regex ColumnType = new Regex(@"(""\s+)(clob|double|tinyint)(?=\s*[,)])", RegexOptions.IgnoreCase);

        /// <summary>One COPY BINARY INTO statement, alone or inside a script (the reload's transaction).</summary>
        public static readonly Regex CopyBinary = new Regex(
            @"copy\s+binary\s+into\s+""((?:[^""]|"""")*)""\.""((?:[^""]|"""")*)""\s+from\s*\(((?:'(?:[^']|'')*'|[^')])*)\)\s*;?",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex FileLiteral = new Regex("'((?:[^']|'')*)'");

        /// <summary>
        /// clob, double and tinyint column types as PostgreSQL knows them; the others (bigint,
        /// boolean, timestamp, date, varchar) are the same in both.
        /// </summary>
        public static string TranslateColumnTypes(string sql)
        {
            return ColumnType.Replace(MonetDbDateLiterals.Translate(sql), m => m.Groups[1].Value + (m.Groups[2].Value.ToLowerInvariant() switch
            {
                "clob" => "text",
                "double" => "double precision",
                _ => "smallint"
            }));
        }

        public static void Parse(Match match, out string schema, out string table, out string[] files)
        {
            schema = match.Groups[1].Value.Replace("\"\"", "\"");
            table = match.Groups[2].Value.Replace("\"\"", "\"");
            files = FileLiteral.Matches(match.Groups[3].Value)
                .Select(m => m.Groups[1].Value.Replace("''", "'").Replace("\\\\", "\\"))
                .ToArray();
        }

        public static async Task LoadAsync(NpgsqlConnection conn, string schema, string table, string[] files, CancellationToken token)
        {
            var columns = new List<(string name, string type)>();
            await using (var cmd = new NpgsqlCommand("SELECT column_name, data_type FROM information_schema.columns WHERE table_schema = @schema AND table_name = @table ORDER BY ordinal_position", conn))
            {
                cmd.Parameters.AddWithValue("schema", schema);
                cmd.Parameters.AddWithValue("table", table);
                await using var reader = await cmd.ExecuteReaderAsync(token).ConfigureAwait(false);
                while (await reader.ReadAsync(token).ConfigureAwait(false))
                {
                    columns.Add((reader.GetString(0), reader.GetString(1)));
                }
            }
            if (columns.Count != files.Length)
            {
                throw new InvalidOperationException($"COPY BINARY INTO {schema}.{table}: {files.Length} files given for {columns.Count} columns");
            }

            var readers = files.Select(f => new BinaryReader(File.OpenRead(f))).ToArray();
            try
            {
                var types = columns.Select(c => DbType(c.type)).ToArray();
                await using var import = await conn.BeginBinaryImportAsync(
                    $"COPY {Quote(schema)}.{Quote(table)} ({string.Join(", ", columns.Select(c => Quote(c.name)))}) FROM STDIN (FORMAT BINARY)", token).ConfigureAwait(false);
                while (readers[0].BaseStream.Position < readers[0].BaseStream.Length)
                {
                    await import.StartRowAsync(token).ConfigureAwait(false);
                    for (var i = 0; i < readers.Length; i++)
                    {
                        var value = Read(readers[i], types[i]);
                        if (value == null)
                        {
                            await import.WriteNullAsync(token).ConfigureAwait(false);
                        }
                        else
                        {
                            await import.WriteAsync(value, types[i], token).ConfigureAwait(false);
                        }
                    }
                }
                await import.CompleteAsync(token).ConfigureAwait(false);
            }
            finally
            {
                foreach (var reader in readers)
                {
                    reader.Dispose();
                }
            }
        }

        private static NpgsqlDbType DbType(string dataType) => dataType switch
        {
            "bigint" => NpgsqlDbType.Bigint,
            "double precision" => NpgsqlDbType.Double,
            "smallint" => NpgsqlDbType.Smallint,
            "boolean" => NpgsqlDbType.Boolean,
            "text" => NpgsqlDbType.Text,
            "character varying" => NpgsqlDbType.Varchar,
            "date" => NpgsqlDbType.Date,
            "timestamp without time zone" => NpgsqlDbType.Timestamp,
            _ => throw new NotSupportedException($"COPY BINARY INTO a {dataType} column")
        };

        /// <summary>
        /// One value in MonetDB's binary column layout, null for MonetDB's nil: NaN for double,
        /// 0x80 for tinyint and boolean (one byte, 0 false, 1 true), the string "\x80", a date or
        /// timestamp with no valid month.
        /// </summary>
        private static object Read(BinaryReader reader, NpgsqlDbType type)
        {
            switch (type)
            {
                case NpgsqlDbType.Bigint:
                    return reader.ReadInt64();
                case NpgsqlDbType.Double:
                    var number = reader.ReadDouble();
                    return double.IsNaN(number) ? null : number;
                case NpgsqlDbType.Smallint:
                    var tiny = reader.ReadSByte();
                    return tiny == sbyte.MinValue ? null : (short)tiny;
                case NpgsqlDbType.Boolean:
                    var flag = reader.ReadByte();
                    return flag == 0x80 ? null : flag == 1;
                case NpgsqlDbType.Date:
                    return ReadDate(reader, TimeSpan.Zero);
                case NpgsqlDbType.Timestamp:
                    // uint32 milliseconds, seconds, minutes, hours, padding, then the date.
                    var ms = reader.ReadUInt32();
                    var time = reader.ReadBytes(4);
                    return ReadDate(reader, new TimeSpan(0, time[2], time[1], time[0], (int)ms));
                default:
                    var bytes = new List<byte>();
                    byte b;
                    while ((b = reader.ReadByte()) != 0)
                    {
                        bytes.Add(b);
                    }
                    return bytes.Count == 1 && bytes[0] == 0x80 ? null : Encoding.UTF8.GetString(bytes.ToArray());
            }
        }

        private static object ReadDate(BinaryReader reader, TimeSpan time)
        {
            var day = reader.ReadByte();
            var month = reader.ReadByte();
            var year = reader.ReadInt16();
            return month is < 1 or > 12 ? null : new DateTime(year, month, day).Add(time);
        }

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    }
}
