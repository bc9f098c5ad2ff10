using System.Text;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Reporting.Plugin.Controllers
{
    /// <summary>
    /// Byte form of items kept in the distributed cache (UTF-8 JSON).
    /// </summary>
    internal static class SerializationExtensions
    {
        public static byte[] Serialize<T>(this T item)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(item));
        }

        public static T Deserialize<T>(this byte[] bytes)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
        }
    }
}
