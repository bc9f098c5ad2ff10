/*
 * Converts models to and from JSON streams with Newtonsoft.Json, using UTF-8 and default
 * serializer settings.
 */
using Newtonsoft.Json;
using System.IO;
using System.Text;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Utils
{
    public static class ModelSerializer<TModel> where TModel : class
    {
        public static Stream Serialize(TModel model)
        {
            MemoryStream stream = new MemoryStream();
            var serializedObject = JsonConvert.SerializeObject(model);
            byte[] byteArray = Encoding.UTF8.GetBytes(serializedObject);
            stream.Write(byteArray, 0, byteArray.Length);
            // Rewound so the caller reads from the start; the caller owns the returned stream and
            // must dispose it.
            stream.Position = 0;
            return stream;
        }

        public static TModel Deserialize(Stream s)
        {
            // Disposing the StreamReader also closes the stream passed in, so that stream cannot
            // be reused after this call.
            using (StreamReader sr = new StreamReader(s))
            {
                using (JsonTextReader reader = new JsonTextReader(sr))
                {
                    JsonSerializer ser = JsonSerializer.Create(new JsonSerializerSettings());
                    return ser.Deserialize<TModel>(reader);
                }
            }
        }
    }
}
