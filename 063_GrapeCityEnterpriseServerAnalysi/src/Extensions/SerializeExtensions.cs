/*
 * Reads JSON from a stream into a model of the requested type with a default Newtonsoft
 * serializer; disposing the readers also closes the passed stream.
 */
using System.IO;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Server.AnalysisModel.Extensions
{
    internal static class SerializeExtensions
    {
        public static TModel Deserialize<TModel>(this Stream s)
        {
            using (var sr = new StreamReader(s))
            using (var reader = new JsonTextReader(sr))
            {
                var serializer = JsonSerializer.Create();
                return serializer.Deserialize<TModel>(reader);
            }
        }
    }
}
