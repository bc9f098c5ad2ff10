/*
 * Reads the font name out of stored font documents and records it in the document's Meta as
 * ORIGINAL_NAME=<name>. It also rewrites web-font attachments so their URL carries no surrounding
 * whitespace. HandleFontExtendedInfo (one document) and AddFontDocumentOriginFontName (all font
 * documents) both go through GetOriginFotNameByDocIdAsync. That method sends web fonts to the
 * URL-based reader and all other fonts to the byte-based reader. Both reader wrappers log failures
 * and return an empty string, so callers test for empty instead of catching. The static camel-case
 * serializer settings are shared by every JSON read and write here.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belrovan;

namespace Belrovan.SharedResources.Plugin.Services
{
    public static class FontService
    {
        class WebFont
        {
            public string url { get; set; }
        }

        /// <summary>
        /// Delegates to FontReader; any exception is logged and turned into "", which callers treat
        /// as "no name found".
        /// </summary>
        public static string GetFontName(byte[] bytes, string fileExt)
        {
            try
            {
                return FontReaderUtil.FontReader.GetFontName(bytes, fileExt);
            }
            catch (Exception e)
            {
                Log.Error(e, $"GetFontName(bytes, {fileExt}) error");
                return "";
            }
        }

        /// <summary>
        /// Same contract as GetFontName: a failure of the web lookup is logged and yields "" rather
        /// than an exception.
        /// </summary>
        public static async Task<string> GetFontNameOnWebAsync(string url)
        {
            try
            {
                return await FontReaderUtil.FontReader.GetFontNameWebAsync(url);
            }
            catch (Exception e)
            {
                Log.Error(e, $"GetFontNameOnWeb error");
                return "";
            }
        }

        /// <summary>
        /// Only documents whose type contains "font" are processed. The async lookup is blocked on
        /// with .Result. A found name replaces the whole Meta value and is applied at once; an
        /// empty name throws with key "warning_1" and the document title.
        /// </summary>
        public static void HandleFontExtendedInfo(IStorageSession session, string documentId)
        {
            var document = session.Get<Document>(documentId);
            if (document.Value.DocumentType.Contains("font"))
            {
                var fontName = GetOriginFotNameByDocIdAsync(document, session).Result;
                if (!string.IsNullOrEmpty(fontName))
                {
                    document.Value.Meta = $"ORIGINAL_NAME={fontName}";
                    session.Update(document);
                    session.ApplyChanges();
                }
                else
                {
                    throw new FontOriginalNameException.CanNotExtractFontOriginalNameException("warning_1", document.Value.Title);
                }
            }
        }

        /// <summary>
        /// Types containing "web" hold a JSON attachment whose url is resolved remotely; every
        /// other type is parsed from the attachment bytes. A type like "webfont" matches both
        /// "font" and "web", so it takes the URL path.
        /// </summary>
        private static async Task<string> GetOriginFotNameByDocIdAsync(Envelope<Document> fontDoc, IStorageSession session)
        {
            var fontName = string.Empty;
            var attachmentStream = await session.GetAttachmentContentByIdAsync<Document>(fontDoc.AttachmentId);
            using (attachmentStream)
            {
                if (fontDoc.Value.DocumentType.Contains("web"))
                {
                    using (var reader = new StreamReader(attachmentStream))
                    {
                        fontName = reader.ReadToEnd();
                    }
                    var webFont = Newtonsoft.Json.JsonConvert.DeserializeObject<WebFont>(fontName, _jsonSerializerSettings);
                    var result = await GetFontNameOnWebAsync(webFont.url);
                    return result;
                }
                byte[] data = null;
                // Copies the attachment into memory in 1024-byte chunks until Read returns 0,
                // because the font reader needs the whole file as one array.
                using (Stream inStream = attachmentStream)
                {
                    using(MemoryStream outStream = new MemoryStream())
                    {
                        int bytesRead = 0;
                        do
                        {
                            byte[] buffer = new byte[1024];
                            bytesRead = inStream.Read(buffer, 0, 1024);
                            outStream.Write(buffer, 0, bytesRead);
                        } while (inStream.CanRead && bytesRead > 0);
                        data = outStream.ToArray();
                    }
                }

                // Leading and trailing dots are stripped from the extension, e.g. ".ttf" becomes
                // "ttf".
                return GetFontName(data, fontDoc.Value.FileExt.Trim('.'));
            }
        }

        /// <summary>
        /// Documents whose name cannot be read are left untouched. Updates keep the existing
        /// attachment id, and all changes go through one ApplyChanges call after the loop.
        /// </summary>
        public static void AddFontDocumentOriginFontName(IStorageSession session, Microsoft.Extensions.Logging.ILogger<SharedResourcesPlugin> logger)
        {
            var fontDocs = session.Query<Document>().Where(item => item.Value.DocumentType.Contains("font")).ToList();
            foreach (var fontDoc in fontDocs)
            {
                var fontName = GetOriginFotNameByDocIdAsync(fontDoc, session).Result;
                if (!string.IsNullOrEmpty(fontName))
                {
                    fontDoc.Value.Meta = $"ORIGINAL_NAME={fontName}";
                    session.Update(fontDoc, fontDoc.AttachmentId);
                }
            }
            session.ApplyChanges();
            logger.LogInformation("font meta has been changed.");
        }

        /// <summary>
        /// The camel-case resolver is used both when reading the url property and when writing it
        /// back in TrimWebFontUrl.
        /// </summary>
        private static Newtonsoft.Json.JsonSerializerSettings _jsonSerializerSettings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        };

        /// <summary>
        /// Matches types containing "webfont". Each attachment is fetched by the document Id,
        /// rewritten, uploaded as a new attachment, and the document is re-pointed to it; one
        /// ApplyChanges follows the loop.
        /// </summary>
        public static void TrimAllWebFontUrl(IStorageSession session)
        {
            var webFontDocs = session.Query<Document>().Where(item => item.Value.DocumentType.Contains("webfont")).ToList();
            foreach (var fontDoc in webFontDocs)
            {
                var attachment = session.GetAttachmentContent<Document>(fontDoc.Id);
                using (attachment)
                using (var newAttachment = TrimWebFontUrl(attachment))
                {
                    var newAttachmentId = session.UploadAttachment<Document>(newAttachment);
                    session.Update(fontDoc, newAttachmentId);
                }
            }
            session.ApplyChanges();
        }

        /// <summary>
        /// Trims whitespace from the url, e.g. "  a.woff  " becomes "a.woff". The output JSON holds
        /// only the url property, so any other property in the input is dropped.
        /// </summary>
        public static Stream TrimWebFontUrl(Stream orgStream)
        {
            using (StreamReader reader = new StreamReader(orgStream))
            {
                string jsonString = reader.ReadToEnd();
                WebFont webFontObj = Newtonsoft.Json.JsonConvert.DeserializeObject<WebFont>(jsonString, _jsonSerializerSettings);
                webFontObj.url = webFontObj.url.Trim();
                var newString = new { url = webFontObj.url };
                string newJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(newString, _jsonSerializerSettings);
                var outMS = new MemoryStream();
                // leaveOpen keeps outMS usable after the writer is disposed. The position reset
                // lets the caller, who owns the returned stream, read it from the start.
                using (StreamWriter writer = new StreamWriter(outMS, encoding: null, bufferSize: -1, leaveOpen: true))
                {
                    writer.Write(newJsonString);
                    writer.Flush();
                    outMS.Position = 0;
                    return outMS;
                }
            }
        }
    }
}
