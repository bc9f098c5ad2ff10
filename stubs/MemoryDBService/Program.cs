// Stand-in for the "MemoryDB" HTTP service, which is not part of this tree. It answers the calls of
// the dataset plug-in's streaming datasets (084 DuckDbOperationProviderService: /api/streaming/...)
// on loopback and hands them on to an in-process DuckDB database. Every table gets an insert_time
// column (milliseconds) last, which the plug-in's queries filter on. Query results are sent as an
// Avro object container: a record with the column count, one record per column (name and .NET
// type), then one record per row with fields column_1..column_n.
using System.Data.Common;
using System.Text;
using Avro;
using Avro.File;
using Avro.Generic;
using DuckDB.NET.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var database = new DuckDBConnection("Data Source=:memory:");
database.Open();
var gate = new object();

app.MapPost("/api/streaming/table", async (HttpRequest http) =>
{
    var request = await ReadAsync(http);
    var columns = ((JArray)request["columns"]).Select(c => $"{Quote((string)c["DbColumnName"])} {SqlType((string)c["Type"])}");
    return Execute($"CREATE TABLE {Quote((string)request["tableName"])} ({string.Join(", ", columns)}, insert_time BIGINT)");
});

app.MapDelete("/api/streaming/table/{tableName}", (string tableName) => Execute($"DROP TABLE IF EXISTS {Quote(tableName)}"));

// The plug-in's queries leave out rows older than the residence time (milliseconds); the rows already
// older than the new one are dropped here.
app.MapPut("/api/streaming/table/expirationtime", async (HttpRequest http) =>
{
    var request = await ReadAsync(http);
    var cutoff = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)request["expirationTime"];
    return Execute($"DELETE FROM {Quote((string)request["tableName"])} WHERE insert_time <= ?", new object[] { cutoff });
});

app.MapPost("/api/streaming/sqlcommand/execute", async (HttpRequest http) => Execute((string)(await ReadAsync(http))["sql"]));

app.MapPost("/api/streaming/tabledata", async (HttpRequest http) =>
{
    var request = await ReadAsync(http);
    var table = Quote((string)request["tableName"]);
    var columns = ((JArray)request["columns"]).Select(c => Quote((string)c)).ToList();
    var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    try
    {
        lock (gate)
        {
            using var transaction = database.BeginTransaction();
            if ((bool?)request["overwrite"] == true)
            {
                Run($"DELETE FROM {table}", null);
            }
            var insert = $"INSERT INTO {table} ({string.Join(", ", columns)}, insert_time) VALUES ({string.Join(", ", columns.Select(_ => "?"))}, ?)";
            foreach (JArray row in (JArray)request["rows"])
            {
                Run(insert, row.Select(v => ((JValue)v).Value).Append(now));
            }
            transaction.Commit();
        }
        return Results.Json(new { success = true });
    }
    catch (Exception ex)
    {
        return Results.Json(new { success = false, errorCode = 100002, errorMessage = ex.Message });
    }
});

app.MapPost("/api/streaming/querysql/execute", async (HttpRequest http) =>
{
    var request = await ReadAsync(http);
    lock (gate)
    {
        using var command = database.CreateCommand();
        command.CommandText = (string)request["sql"];
        foreach (var value in (request["parameters"] as JArray) ?? new JArray())
        {
            command.Parameters.Add(new DuckDBParameter(((JValue)value).Value));
        }
        using var reader = command.ExecuteReader();
        return Results.Bytes(AvroResult.Write(reader), "avro/binary");
    }
});

app.Run();

static async Task<JObject> ReadAsync(HttpRequest http)
{
    using var body = new StreamReader(http.Body, Encoding.UTF8);
    return JObject.Parse(await body.ReadToEndAsync());
}

static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

// The plug-in's column types (084 DatasetController.GetTypeByTypeName); anything else is text.
static string SqlType(string type) => type switch
{
    "Number" or "Double" => "DOUBLE",
    "Boolean" => "BOOLEAN",
    "Date" or "DateTime" => "TIMESTAMP",
    _ => "VARCHAR",
};

IResult Execute(string sql, IEnumerable<object> values = null)
{
    try
    {
        lock (gate)
        {
            Run(sql, values);
        }
        return Results.Json(new { success = true });
    }
    catch (Exception ex)
    {
        return Results.Json(new { success = false, errorCode = 100002, errorMessage = ex.Message });
    }
}

void Run(string sql, IEnumerable<object> values)
{
    using var command = database.CreateCommand();
    command.CommandText = sql;
    foreach (var value in values ?? Enumerable.Empty<object>())
    {
        command.Parameters.Add(new DuckDBParameter(value));
    }
    command.ExecuteNonQuery();
}

/// <summary>
/// Writes a result set in the layout 084's DuckDbOperationProviderService.ConvertToProxiedDataReader
/// reads, with values encoded as 021's proxy decoders take them.
/// </summary>
static class AvroResult
{
    private static readonly long Ticks1970 = new DateTime(1970, 1, 1).Ticks;

    public static byte[] Write(DbDataReader reader)
    {
        var encoders = Enumerable.Range(0, reader.FieldCount).Select(i => EncoderFor(reader.GetFieldType(i))).ToList();
        var meta = (RecordSchema)Schema.Parse("{\"type\":\"record\",\"name\":\"Meta\",\"fields\":[{\"name\":\"columnCount\",\"type\":\"int\"}]}");
        var column = (RecordSchema)Schema.Parse("{\"type\":\"record\",\"name\":\"Column\",\"fields\":[{\"name\":\"columnName\",\"type\":\"string\"},{\"name\":\"targetType\",\"type\":\"string\"}]}");
        var fields = new JArray(encoders.Select((e, i) => new JObject { ["name"] = $"column_{i + 1}", ["type"] = new JArray("null", e.AvroType) }));
        var row = (RecordSchema)Schema.Parse(new JObject { ["type"] = "record", ["name"] = "Row", ["fields"] = fields }.ToString());
        var union = UnionSchema.Create(new List<Schema> { meta, column, row }, new PropertyMap());
        using var stream = new MemoryStream();
        using (var writer = DataFileWriter<GenericRecord>.OpenWriter(new GenericDatumWriter<GenericRecord>(union), stream, Codec.CreateCodec(Codec.Type.Null), leaveOpen: true))
        {
            var count = new GenericRecord(meta);
            count.Add("columnCount", reader.FieldCount);
            writer.Append(count);
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var record = new GenericRecord(column);
                record.Add("columnName", reader.GetName(i));
                record.Add("targetType", encoders[i].Target);
                writer.Append(record);
            }
            while (reader.Read())
            {
                var record = new GenericRecord(row);
                for (int i = 0; i < encoders.Count; i++)
                {
                    record.Add($"column_{i + 1}", reader.IsDBNull(i) ? null : encoders[i].Encode(reader.GetValue(i)));
                }
                writer.Append(record);
            }
        }
        return stream.ToArray();
    }

    private static (string AvroType, string Target, Func<object, object> Encode) EncoderFor(Type type)
    {
        if (type == typeof(bool)) return ("boolean", "System.Boolean", v => v);
        if (type == typeof(short) || type == typeof(int) || type == typeof(byte) || type == typeof(sbyte)) return ("int", "System.Int32", v => Convert.ToInt32(v));
        if (type == typeof(long)) return ("long", "System.Int64", v => v);
        if (type == typeof(float)) return ("float", "System.Single", v => v);
        if (type == typeof(double)) return ("double", "System.Double", v => v);
        if (type == typeof(DateTime)) return ("long", "System.DateTime", v => ((DateTime)v).Ticks - Ticks1970);
        return ("string", "System.String", v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
    }
}
