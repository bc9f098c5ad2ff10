// Stand-in for the Java JDBC proxy service, which is not part of this tree. It answers the calls of
// the proxied data-source providers (021 ProxiedConnection: POST /open, /schema, /databases, /query)
// on loopback and runs them against the local PostgreSQL server named by "Backend"; the database is
// taken from the request's connection string (JDBC URL path or Database=) when it names one.
// Result sets are sent as an Avro object container, one record per row.
using System.Data;
using System.Data.Common;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Avro;
using Avro.File;
using Avro.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var config = app.Configuration;

app.Use(async (context, next) =>
{
    var expected = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{config["Auth:UserName"]}:{config["Auth:Password"]}"));
    if (!AuthenticationHeaderValue.TryParse(context.Request.Headers.Authorization, out var header)
        || header.Scheme != "Basic" || header.Parameter != expected)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    await next();
});

app.MapPost("/open", (HttpRequest http) => Run(http, (request, connection) => Results.Ok()));

app.MapPost("/databases", (HttpRequest http) => Run(http, (request, connection) =>
{
    using var command = new NpgsqlCommand("SELECT datname FROM pg_database WHERE NOT datistemplate ORDER BY datname", connection);
    using var reader = command.ExecuteReader();
    var names = new List<string>();
    while (reader.Read()) names.Add(reader.GetString(0));
    return Results.Text(JsonConvert.SerializeObject(names), "application/json");
}));

app.MapPost("/schema", (HttpRequest http) => Run(http, (request, connection) =>
{
    var collection = (string)request.Request?["collectionName"] ?? "tables";
    var restrictions = request.Request?["restrictionValues"]?.ToObject<string[]>() ?? Array.Empty<string>();
    string Restriction(int i) => i < restrictions.Length ? restrictions[i] : null;
    string sql;
    switch (collection.ToLowerInvariant())
    {
        case "tables":
        case "views":
            sql = "SELECT table_schema AS \"TableSchema\", table_name AS \"TableName\" FROM information_schema.tables " +
                  "WHERE table_type = @kind AND table_schema NOT IN ('pg_catalog','information_schema') " +
                  "AND (@schema IS NULL OR table_schema = @schema) AND (@table IS NULL OR table_name = @table) ORDER BY 1, 2";
            break;
        case "columns":
            sql = "SELECT column_name AS \"ColumnName\", data_type AS \"DataType\", table_schema AS \"TableSchema\", table_name AS \"TableName\", " +
                  "is_nullable = 'NO' AS \"NotNull\" FROM information_schema.columns " +
                  "WHERE table_schema NOT IN ('pg_catalog','information_schema') " +
                  "AND (@schema IS NULL OR table_schema = @schema) AND (@table IS NULL OR table_name = @table) ORDER BY table_schema, table_name, ordinal_position";
            break;
        default:
            return Results.BadRequest($"Collection '{collection}' is not supported.");
    }
    using var command = new NpgsqlCommand(sql, connection);
    command.Parameters.Add(new NpgsqlParameter("kind", collection.Equals("views", StringComparison.OrdinalIgnoreCase) ? "VIEW" : "BASE TABLE"));
    command.Parameters.Add(new NpgsqlParameter<string>("schema", Restriction(1)));
    command.Parameters.Add(new NpgsqlParameter<string>("table", Restriction(2)));
    using var reader = command.ExecuteReader();
    return Results.Bytes(AvroResult.Write(reader, typeColumn: collection.Equals("columns", StringComparison.OrdinalIgnoreCase) ? "DataType" : null), "avro/binary");
}));

app.MapPost("/query", (HttpRequest http) => Run(http, (request, connection) =>
{
    using var command = new NpgsqlCommand((string)request.Request?["sql"], connection);
    foreach (var parameter in request.Request?["parameters"] ?? new JArray())
    {
        var name = Regex.Replace((string)parameter["name"] ?? string.Empty, "^[@:?$]", string.Empty);
        var value = parameter["value"];
        command.Parameters.AddWithValue(name, value == null || value.Type == JTokenType.Null ? DBNull.Value : ((JValue)value).Value);
    }
    var timeout = (int?)request.Request?["timeout"];
    if (timeout > 0) command.CommandTimeout = timeout.Value;
    using var reader = command.ExecuteReader();
    return Results.Bytes(AvroResult.Write(reader), "avro/binary");
}));

app.Run();

static async Task<ProxyRequest> ReadRequest(HttpRequest http)
{
    using var reader = new StreamReader(http.Body, Encoding.UTF8);
    var body = JObject.Parse(await reader.ReadToEndAsync());
    return new ProxyRequest((string)body["providerName"], (string)body["connectionString"], body["request"] as JObject);
}

async Task<IResult> Run(HttpRequest http, Func<ProxyRequest, NpgsqlConnection, IResult> work)
{
    var request = await ReadRequest(http);
    var backend = new NpgsqlConnectionStringBuilder(config["Backend"]);
    var database = DatabaseOf(request.ConnectionString);
    if (!string.IsNullOrEmpty(database)) backend.Database = database;
    try
    {
        using var connection = new NpgsqlConnection(backend.ConnectionString);
        connection.Open();
        return work(request, connection);
    }
    catch (DbException e)
    {
        return Results.Problem(e.Message, statusCode: StatusCodes.Status500InternalServerError);
    }
}

static string DatabaseOf(string connectionString)
{
    if (string.IsNullOrEmpty(connectionString)) return null;
    var url = Regex.Match(connectionString, @"^jdbc:[^:]+://[^/]+/([^?;/]+)");
    if (url.Success) return url.Groups[1].Value;
    try
    {
        var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
        return builder.TryGetValue("Database", out var value) ? value?.ToString() : null;
    }
    catch (ArgumentException)
    {
        return null;
    }
}

record ProxyRequest(string ProviderName, string ConnectionString, JObject Request);

/// <summary>
/// Writes a result set as an Avro object container the proxy client's decoders read: each field
/// carries the column name, the server type and the CLR target type.
/// </summary>
static class AvroResult
{
    private static readonly long Ticks1970 = new DateTime(1970, 1, 1).Ticks;

    public static byte[] Write(DbDataReader reader, string typeColumn = null)
    {
        var encoders = new List<(string AvroType, string Target, Func<object, object> Encode)>();
        var fields = new JArray();
        for (int i = 0; i < reader.FieldCount; i++)
        {
            var name = reader.GetName(i);
            (string AvroType, string Target, Func<object, object> Encode) encoder = name == typeColumn
                ? ("string", "System.Type", v => ClrTypeName((string)v))
                : EncoderFor(reader.GetFieldType(i));
            encoders.Add(encoder);
            fields.Add(new JObject
            {
                ["name"] = "f" + i,
                ["type"] = new JArray("null", encoder.AvroType),
                ["columnName"] = name,
                ["sourceType"] = reader.GetDataTypeName(i),
                ["transType"] = encoder.AvroType,
                ["targetType"] = encoder.Target
            });
        }
        var schema = (RecordSchema)Schema.Parse(new JObject { ["type"] = "record", ["name"] = "Row", ["fields"] = fields }.ToString());
        using var stream = new MemoryStream();
        using (var writer = DataFileWriter<GenericRecord>.OpenWriter(new GenericDatumWriter<GenericRecord>(schema), stream, Codec.CreateCodec(Codec.Type.Null), leaveOpen: true))
        {
            while (reader.Read())
            {
                var record = new GenericRecord(schema);
                for (int i = 0; i < encoders.Count; i++)
                {
                    record.Add("f" + i, reader.IsDBNull(i) ? null : encoders[i].Encode(reader.GetValue(i)));
                }
                writer.Append(record);
            }
        }
        return stream.ToArray();
    }

    private static (string, string, Func<object, object>) EncoderFor(Type type)
    {
        if (type == typeof(bool)) return ("boolean", "System.Boolean", v => v);
        if (type == typeof(short) || type == typeof(int) || type == typeof(byte)) return ("int", "System.Int32", v => Convert.ToInt32(v));
        if (type == typeof(long)) return ("long", "System.Int64", v => v);
        if (type == typeof(float)) return ("float", "System.Single", v => v);
        if (type == typeof(double)) return ("double", "System.Double", v => v);
        if (type == typeof(decimal)) return ("bytes", "System.Decimal", v => EncodeDecimal((decimal)v));
        if (type == typeof(DateTime)) return ("long", "System.DateTime", v => ((DateTime)v).Ticks - Ticks1970);
        if (type == typeof(TimeSpan)) return ("long", "System.TimeSpan", v => ((TimeSpan)v).Ticks);
        if (type == typeof(Guid)) return ("string", "System.Guid", v => v.ToString());
        if (type == typeof(byte[])) return ("bytes", "System.Byte[]", v => v);
        return ("string", "System.String", v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Scale as a big-endian int32, a sign byte (255 negative), then the 96-bit magnitude big-endian.
    /// </summary>
    private static byte[] EncodeDecimal(decimal value)
    {
        var bits = decimal.GetBits(value);
        var scale = (bits[3] >> 16) & 0xFF;
        var bytes = new List<byte>();
        bytes.AddRange(BigEndian(scale));
        bytes.Add(value < 0 ? (byte)255 : (byte)0);
        bytes.AddRange(BigEndian(bits[2]));
        bytes.AddRange(BigEndian(bits[1]));
        bytes.AddRange(BigEndian(bits[0]));
        return bytes.ToArray();
    }

    private static byte[] BigEndian(int value)
    {
        var bytes = BitConverter.GetBytes(value);
        if (BitConverter.IsLittleEndian) Array.Reverse(bytes);
        return bytes;
    }

    private static string ClrTypeName(string pgType)
    {
        switch (pgType)
        {
            case "boolean": return "System.Boolean";
            case "smallint":
            case "integer": return "System.Int32";
            case "bigint": return "System.Int64";
            case "real": return "System.Single";
            case "double precision": return "System.Double";
            case "numeric": return "System.Decimal";
            case "date":
            case "timestamp without time zone":
            case "timestamp with time zone": return "System.DateTime";
            case "uuid": return "System.Guid";
            case "bytea": return "System.Byte[]";
            default: return "System.String";
        }
    }
}
