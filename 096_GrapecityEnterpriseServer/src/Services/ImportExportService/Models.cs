/*
 * Parses data URIs of the form shown below into a content type and decoded bytes and formats them
 * back, and holds the inputs of an export run. ExportContext2 is the serializable part, carried as
 * UTF-8 JSON bytes. The ExportContext constructor rebuilds a runtime context from it by loading
 * each listed document through a storage session. The token, plugins, audit and logger members are
 * left for the caller to set.
 */
#nullable enable
namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using GrapeCity.Enterprise.Storage.Facade;
    using Grapecity.Enterprise.Server.Storage;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Logging;

    internal class Base64Image
    {
        public string ContentType { get; set; }

        public byte[] FileContents { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for null or empty input. A string with no ';' makes
        /// Substring throw, and a payload that is not valid Base64 makes Convert.FromBase64String
        /// throw FormatException.
        /// </summary>
        public static Base64Image Parse(string base64Content)
        {
            if (string.IsNullOrEmpty(base64Content))
            {
                throw new ArgumentNullException("base64Content");
            }

            //data:image/gif;base64,
            var endMarkIndex = base64Content.IndexOf(";", StringComparison.OrdinalIgnoreCase);
            var contentType = base64Content.Substring(0, endMarkIndex);
            var parts = contentType.Split(':');

            var tpe = parts.Last();

            // Example: for "data:image/gif;base64,R0lG", ';' is at index 14, so the type becomes
            // "image/gif" after the split on ':'. "base64," starts at 15, so the payload begins at
            // 22.
            var startMarkIndex = base64Content.IndexOf("base64,", StringComparison.OrdinalIgnoreCase) + 7;

            var truth = base64Content.Substring(startMarkIndex);

            var bytes = Convert.FromBase64String(truth);
            return new Base64Image
            {
                ContentType = tpe,
                FileContents = bytes
            };
        }

        public override string ToString()
        {
            return $"data:{ContentType};base64,{Convert.ToBase64String(FileContents)}";
        }
    }

    public class ExportContext
    {
        public List<Reference> Refs { get; set; }

        public List<Envelope<Document>> Docs { get; set; }

        public Dictionary<string, string[]>? Sets { get; set; }

        public CancellationToken Token { get; set; }

        public ILicensedPlugins Plugins { get; set; }

        public IAuditLogService? AuditLogService { get; set; }

        public AuditLogData? AuditLogData { get; set; }

        public Microsoft.Extensions.Logging.ILogger? Logger { get; set; }

        public ExportContext(){}

        public ExportContext(IStorageSession session, ExportContext2 ctx)
        {
            // Null or empty DocIds give an empty list. Blank ids are skipped, and every other id
            // is fetched with session.Get in list order.
            this.Docs = ctx.DocIds != null && ctx.DocIds.Any() ? ctx.DocIds.Where(d => !string.IsNullOrEmpty(d)).Select((id) => session.Get<Document>(id)).ToList() : new List<Envelope<Document>>();
            this.Refs = ctx.Refs;
            this.Sets = ctx.Sets;
        }
    }
    public class ExportContext2
    {
        public List<Reference> Refs { get; set; }

        public List<string> DocIds { get; set; }

        public Dictionary<string, string[]>? Sets { get; set; }

        /// <summary>
        /// Round-trips with FromByteArray through Newtonsoft JSON in UTF-8, so only what Json.NET
        /// serializes from the public properties survives.
        /// </summary>
        public byte[] ToByteArray()
        {
            var jsonString = JsonConvert.SerializeObject(this);
            return Encoding.UTF8.GetBytes(jsonString);
        }

        public static ExportContext2? FromByteArray(byte[] data)
        {
            var jsonString = Encoding.UTF8.GetString(data);
            return JsonConvert.DeserializeObject<ExportContext2>(jsonString);
        }
    }
}
