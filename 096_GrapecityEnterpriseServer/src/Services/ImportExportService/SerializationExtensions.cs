using System.IO;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// JSON reading and writing of package entries (manifests, setting content); the stream is left
    /// open.
    /// </summary>
    internal static class SerializationExtensions
    {
        public static T Deserialize<T>(this Stream stream)
        {
            using var reader = new StreamReader(stream, leaveOpen: true);
            using var jsonReader = new JsonTextReader(reader);
            return JsonSerializer.Create().Deserialize<T>(jsonReader);
        }

        public static void Serialize<T>(this T value, Stream stream)
        {
            using var writer = new StreamWriter(stream, leaveOpen: true);
            using var jsonWriter = new JsonTextWriter(writer);
            JsonSerializer.Create().Serialize(jsonWriter, value);
            jsonWriter.Flush();
        }
    }
}
