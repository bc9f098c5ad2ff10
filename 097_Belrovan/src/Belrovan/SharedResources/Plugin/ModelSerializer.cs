/*
 * Converts a model to and from JSON with Newtonsoft.Json, writing UTF-8 into a MemoryStream on the
 * way out.
 */
namespace Belrovan.SharedResources.Plugin
{
    using System.IO;
    using Newtonsoft.Json;
    using System.Text;
    using System;

    public static class ModelSerializer<TModel> where TModel : class
    {
        public static Stream Serialize(TModel model)
        {
            var stream = new MemoryStream();
            Byte[] info = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model));
            stream.Write(info, 0, info.Length);
            // Rewound so the caller reads from the start; the caller owns the stream and must
            // dispose it.
            stream.Position = 0;
            return stream;
        }

        public static TModel Deserialize(Stream s)
        {
            // Disposing this reader also closes the stream passed in.
            using (var sr = new StreamReader(s))
            using (var reader = new JsonTextReader(sr))
            {
                var serializer = JsonSerializer.Create(new JsonSerializerSettings { });
                return serializer.Deserialize<TModel>(reader);
            }
        }
    }
}
