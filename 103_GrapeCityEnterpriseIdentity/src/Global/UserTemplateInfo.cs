using System;
using System.IO;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Global
{
    /// <summary>
    /// A spreadsheet kept for a while for download (the users an import left out), stored as its bytes.
    /// </summary>
    public class UserTemplateInfo : IDisposable
    {
        private MemoryStream _content;

        public UserTemplateInfo()
        {
        }

        public UserTemplateInfo(string fileName, string sessionId, Stream content)
        {
            Id = Guid.NewGuid().ToString();
            FileName = fileName;
            SessionId = sessionId;
            CreationTime = DateTime.UtcNow;
            using var buffer = new MemoryStream();
            content.CopyTo(buffer);
            Data = buffer.ToArray();
        }

        public string Id { get; set; }

        public string FileName { get; set; }

        public string SessionId { get; set; }

        public DateTime CreationTime { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// The file content, read from <see cref="Data"/>.
        /// </summary>
        [JsonIgnore]
        public Stream Content => _content ??= new MemoryStream(Data ?? Array.Empty<byte>());

        public void Dispose()
        {
            _content?.Dispose();
            _content = null;
        }
    }
}
