// Stand-in for the MonetDB database a cluster server node drives: every command is handed on to
// PostgreSQL through Npgsql (MonetDB column types and COPY BINARY INTO through MonetDbBinaryCopy),
// and the schema/table meta is read from its information_schema. MonetDB's own catalog
// (sys.schemas, sys.tables, sys.columns) is given as views over PostgreSQL's (CreateCatalog).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using Npgsql;

namespace Belrovan.MonetDb.Cluster.Server
{
    internal class MonetDbStore
    {
        private readonly string _connectionString;

        public MonetDbStore(string connectionString, string mapiConnectionString)
        {
            _connectionString = connectionString;
            ConnectionString = mapiConnectionString;
        }

        /// <summary>
        /// The MonetDB connection string the node announces: its MAPI listener (MapiServer).
        /// </summary>
        public string ConnectionString { get; }

        /// <summary>
        /// MonetDB's catalog tables, as views over PostgreSQL's catalog with the columns the
        /// program's MonetDB SQL reads (names, ids and the system flag), so that SQL, which reads
        /// them over MAPI on a node, runs unchanged; PostgreSQL has no sys schema of its own.
        /// With them MonetDB's date-part functions that the MonetDB formatter (064) writes for a
        /// model's date parts (a date argument is cast to timestamp; second keeps its fraction, as in
        /// MonetDB; dayofweek counts from Monday as 1, weekofyear is the ISO week), and the others it
        /// writes: sql_add/sql_sub, day of an interval (whole days), charindex (1-based, 0 when not
        /// found), str_to_date (its %Y, %m, %d), round and sys.ms_trunc of a double, and % on
        /// doubles (the remainder with the dividend's sign); and a boolean compared with a number, as
        /// MonetDB does, in sys, which only the MAPI listener's connections search (MapiServer).
        /// </summary>
        public void CreateCatalog()
        {
            using var conn = new NpgsqlConnection(_connectionString);
            conn.Open();
            using var cmd = new NpgsqlCommand(@"create schema if not exists sys;
create or replace view sys.schemas as select oid::bigint as id, nspname::text as name from pg_namespace;
create or replace view sys.tables as select c.oid::bigint as id, c.relname::text as name, c.relnamespace::bigint as schema_id,
  n.nspname in ('pg_catalog', 'information_schema', 'sys') as system
  from pg_class c join pg_namespace n on n.oid = c.relnamespace where c.relkind in ('r', 'p', 'v');
create or replace view sys.columns as select attname::text as name, attrelid::bigint as table_id from pg_attribute where attnum > 0 and not attisdropped;
create or replace function ""year""(timestamp) returns int language sql immutable as 'select extract(year from $1)::int';
create or replace function quarter(timestamp) returns int language sql immutable as 'select extract(quarter from $1)::int';
create or replace function ""month""(timestamp) returns int language sql immutable as 'select extract(month from $1)::int';
create or replace function ""day""(timestamp) returns int language sql immutable as 'select extract(day from $1)::int';
create or replace function ""hour""(timestamp) returns int language sql immutable as 'select extract(hour from $1)::int';
create or replace function ""minute""(timestamp) returns int language sql immutable as 'select extract(minute from $1)::int';
create or replace function ""second""(timestamp) returns decimal(9,6) language sql immutable as 'select extract(second from $1)::decimal(9,6)';
create or replace function weekofyear(timestamp) returns int language sql immutable as 'select extract(week from $1)::int';
create or replace function dayofweek(timestamp) returns int language sql immutable as 'select extract(isodow from $1)::int';
create or replace function dayofyear(timestamp) returns int language sql immutable as 'select extract(doy from $1)::int';
create or replace function sql_add(timestamp, interval) returns timestamp language sql immutable as 'select $1 + $2';
create or replace function sql_sub(timestamp, timestamp) returns interval language sql immutable as 'select $1 - $2';
create or replace function ""day""(interval) returns bigint language sql immutable as 'select trunc(extract(epoch from $1) / 86400)::bigint';
create or replace function charindex(text, text) returns int language sql immutable as 'select strpos($2, $1)';
create or replace function str_to_date(text, text) returns date language sql immutable as
  'select to_date($1, replace(replace(replace($2, ''%Y'', ''YYYY''), ''%m'', ''MM''), ''%d'', ''DD''))';
create or replace function round(double precision, int) returns double precision language sql immutable as 'select round($1::numeric, $2)::double precision';
create or replace function sys.ms_trunc(double precision, int) returns double precision language sql immutable as 'select trunc($1::numeric, $2)::double precision';
create or replace function sys.fmod(double precision, double precision) returns double precision language sql immutable as 'select mod($1::numeric, $2::numeric)::double precision';
do $$ begin create operator % (leftarg = double precision, rightarg = double precision, function = sys.fmod);
  exception when duplicate_function then null; end $$;
create or replace function sys.bool_ne(boolean, int) returns boolean language sql immutable as 'select $1 <> $2::boolean';
do $$ begin create operator sys.<> (leftarg = boolean, rightarg = int, function = sys.bool_ne);
  exception when duplicate_function then null; end $$;", conn);
            cmd.ExecuteNonQuery();
        }

        private static readonly Regex IntervalCast = new Regex(
            @"cast\(\s*cast\(\s*(?<n>(?:[^()]|(?<d>\()|(?<-d>\)))*?)(?(d)(?!))\s+as\s+string\s*\)\s+as\s+interval\s+(?<part>\w+)\s*\)",
            RegexOptions.IgnoreCase);

        private static readonly Regex CurrentCall = new Regex(@"\b(current_date|current_timestamp)\s*\(\s*\)", RegexOptions.IgnoreCase);

        /// <summary>
        /// MonetDB SQL that PostgreSQL's parser does not take, rewritten to what computes the same:
        /// the interval cast of a number's text (cast(cast(n as string) as interval Year), n units
        /// of the part) and CURRENT_DATE() / CURRENT_TIMESTAMP() called with parentheses.
        /// </summary>
        public static string TranslateFunctions(string sql)
        {
            sql = IntervalCast.Replace(sql, m => $"(({m.Groups["n"].Value}) * interval '1 {m.Groups["part"].Value}')");
            return CurrentCall.Replace(sql, "$1");
        }

        public async Task ExecuteAsync(string command, CancellationToken token)
        {
            await using var conn = new NpgsqlConnection(_connectionString);
            await conn.OpenAsync(token).ConfigureAwait(false);
            // The SQL around each COPY BINARY INTO runs as it stands, on the same connection, so a
            // script's transaction holds the copy too.
            var at = 0;
            foreach (Match copy in MonetDbBinaryCopy.CopyBinary.Matches(command))
            {
                await RunAsync(conn, command.Substring(at, copy.Index - at), token).ConfigureAwait(false);
                MonetDbBinaryCopy.Parse(copy, out var schema, out var table, out var files);
                await MonetDbBinaryCopy.LoadAsync(conn, schema, table, files, token).ConfigureAwait(false);
                at = copy.Index + copy.Length;
            }
            await RunAsync(conn, command.Substring(at), token).ConfigureAwait(false);
        }

        private static async Task RunAsync(NpgsqlConnection conn, string sql, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(sql))
            {
                return;
            }
            await using var cmd = new NpgsqlCommand(MonetDbBinaryCopy.TranslateColumnTypes(sql), conn);
            await cmd.ExecuteNonQueryAsync(token).ConfigureAwait(false);
        }

        public async Task<bool> ExistSchemaAsync(string schemaName, string tableName, CancellationToken token)
        {
            await using var conn = new NpgsqlConnection(_connectionString);
            await conn.OpenAsync(token).ConfigureAwait(false);
            await using var cmd = string.IsNullOrEmpty(tableName)
                ? new NpgsqlCommand("SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = @schema", conn)
                : new NpgsqlCommand("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = @schema AND table_name = @table", conn);
            cmd.Parameters.AddWithValue("schema", schemaName);
            if (!string.IsNullOrEmpty(tableName))
            {
                cmd.Parameters.AddWithValue("table", tableName);
            }
            return (long)await cmd.ExecuteScalarAsync(token).ConfigureAwait(false) > 0;
        }

        /// <summary>
        /// When each table (by schema and name) was first seen with its current oid and row count:
        /// a load or reload (which renames its new table into place) changes one of them.
        /// </summary>
        private readonly ConcurrentDictionary<(string, string), (long Oid, long Rows, DateTime Time)> _lastUpdates = new();

        /// <summary>
        /// User schemas (system and default schemas, and the catalog's sys, left out) with their base
        /// tables, each with its row count and last update.
        /// </summary>
        public async Task<MonetDbMeta> LoadMetaAsync(CancellationToken token)
        {
            await using var conn = new NpgsqlConnection(_connectionString);
            await conn.OpenAsync(token).ConfigureAwait(false);
            await using var cmd = new NpgsqlCommand(@"SELECT s.schema_name, t.table_name, CASE WHEN t.table_name IS NOT NULL THEN
  (xpath('/row/c/text()', query_to_xml(format('SELECT count(*) AS c FROM %I.%I', s.schema_name, t.table_name), false, true, '')))[1]::text::bigint END,
  CASE WHEN t.table_name IS NOT NULL THEN format('%I.%I', s.schema_name, t.table_name)::regclass::oid::bigint END
FROM information_schema.schemata s
LEFT JOIN information_schema.tables t ON t.table_schema = s.schema_name AND t.table_type = 'BASE TABLE'
WHERE s.schema_name NOT LIKE 'pg\_%' AND s.schema_name NOT IN ('information_schema', 'public', 'sys')
ORDER BY s.schema_name, t.table_name", conn);
            var schemas = new Dictionary<string, List<MonetDbTableMeta>>();
            await using (var reader = await cmd.ExecuteReaderAsync(token).ConfigureAwait(false))
            {
                while (await reader.ReadAsync(token).ConfigureAwait(false))
                {
                    var schema = reader.GetString(0);
                    if (!schemas.TryGetValue(schema, out var tables))
                    {
                        tables = new List<MonetDbTableMeta>();
                        schemas.Add(schema, tables);
                    }
                    if (!reader.IsDBNull(1))
                    {
                        var (name, rows, oid) = (reader.GetString(1), reader.GetInt64(2), reader.GetInt64(3));
                        if (!_lastUpdates.TryGetValue((schema, name), out var last) || last.Oid != oid || last.Rows != rows)
                        {
                            _lastUpdates[(schema, name)] = last = (oid, rows, DateTime.UtcNow);
                        }
                        tables.Add(new MonetDbTableMeta { Name = name, RowCount = rows, LastUpdate = last.Time });
                    }
                }
            }

            var result = new List<MonetDbSchemaMeta>();
            foreach (var pair in schemas)
            {
                result.Add(new MonetDbSchemaMeta { Name = pair.Key, Tables = pair.Value.ToArray() });
            }
            return new MonetDbMeta { ConnectionString = ConnectionString, Schemas = result.ToArray() };
        }
    }
}
