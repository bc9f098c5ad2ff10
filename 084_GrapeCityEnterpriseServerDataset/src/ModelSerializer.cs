using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset
{
    /// <summary>
    /// Reads and writes a document attachment model as UTF-8 JSON.
    /// </summary>
    public static class ModelSerializer<TModel> where TModel : class
    {
        public static Stream Serialize(TModel model)
        {
            var stream = new MemoryStream();
            var info = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model));
            stream.Write(info, 0, info.Length);
            stream.Position = 0;
            return stream;
        }

        public static TModel Deserialize(Stream s)
        {
            using (var sr = new StreamReader(s))
            using (var reader = new JsonTextReader(sr))
            {
                return JsonSerializer.Create(new JsonSerializerSettings()).Deserialize<TModel>(reader);
            }
        }
    }
}
