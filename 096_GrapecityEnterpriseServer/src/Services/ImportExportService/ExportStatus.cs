using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Grapecity.Enterprise.Server.Services.ImportExportService;

/// <summary>
/// Export result serialized to and from UTF-8 JSON bytes so it can be stored or passed as a raw
/// buffer.
/// </summary>
public sealed class ExportStatus
{
    public int StatusCode { get; set; }

    public ExportException LastError { get; set; }

    public ExportStatus(int code, ExportException error)
    {
        StatusCode = code;
        LastError = error;
    }

    public byte[] ToByteArray()
    {
        string json = JsonConvert.SerializeObject(this);
        return Encoding.UTF8.GetBytes(json);
    }

    /// <summary>
    /// Inverse of ToByteArray; expects UTF-8 JSON bytes such as that method produces. The last
    /// error is read by its properties, so an inner exception written by its properties (a type
    /// without [Serializable]) does not fail the read; the inner exception comes back as a plain
    /// exception without its message, while the error's own message, id, type and name stay.
    /// </summary>
    public static ExportStatus FromByteArray(byte[] data)
    {
        string json = Encoding.UTF8.GetString(data);
        return JsonConvert.DeserializeObject<ExportStatus>(json, new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { IgnoreSerializableInterface = true } });
    }
}
