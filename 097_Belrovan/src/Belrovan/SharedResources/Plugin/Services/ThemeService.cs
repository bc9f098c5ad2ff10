/*
 * Edits the font section of XML theme documents held in storage. ModifyThemeContent parses a
 * theme, finds its Fonts element and lets a callback edit it in place, then returns the saved XML.
 * ModifyThemeReference and ModifyThemeFamily are callbacks of that shape; both read child 0 as the
 * major font entry and child 1 as the minor one. RemoveThemeFontFamilySingleQuotes applies the
 * same quote removal to every stored theme document, through ThemeDescriber and ThemeViewModel
 * rather than raw XML, and uploads new attachments.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Belrovan.SharedResources.Plugin.GraphQL;
using Belrovan.SharedResources.Plugin.ViewModels;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Belrovan.SharedResources.Plugin.Services
{
    public static class ThemeService
    {
        /// <summary>
        /// The callback gets the first Fonts descendant, or null when the theme has none. The input
        /// stream is read but not disposed here.
        /// </summary>
        public static Stream ModifyThemeContent(Stream orgStream, IStorageSession session, Action<XmlNode, IStorageSession> modifyContentFunc)
        {

            XmlDocument doc = new XmlDocument();
            doc.Load(orgStream);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // Binds the bk prefix so the XPath can match Fonts elements in the theme namespace; an
            // unprefixed query would not find them.
            nsmgr.AddNamespace("bk", "http://www.datadynamics.com/sidewinder/theme");

            XmlElement root = doc.DocumentElement;
            XmlNode fonts = root.SelectSingleNode("descendant::bk:Fonts", nsmgr);
            modifyContentFunc(fonts, session);
            var returnMemoryStream = new MemoryStream();
            doc.Save(returnMemoryStream);
            // Rewinds so the caller, who owns the returned stream, reads the XML from the start.
            if (returnMemoryStream.Position != 0)
                returnMemoryStream.Position = 0;
            return returnMemoryStream;
        }

        /// <summary>
        /// In each entry, the first child is a type text and the second a file reference. For type
        /// "font-abc" with reference "Arial.ttf", this looks for document "abc" of type "font/ttf".
        /// If none exists, it takes a document titled "Arial" (case-insensitive) of that type and
        /// rewrites the type to "font-" plus that document's id. If neither is found, the entry is
        /// unchanged.
        /// </summary>
        public static void ModifyThemeReference(XmlNode font, IStorageSession session)
        {
            var majorType = font.ChildNodes[0].ChildNodes[0].InnerText;
            var minorType = font.ChildNodes[1].ChildNodes[0].InnerText;
            var majorRef = font.ChildNodes[0].ChildNodes[1].InnerText;
            var minorRef = font.ChildNodes[1].ChildNodes[1].InnerText;
            if (majorType.Contains("font-"))
            {
                var rightId = majorType.Replace("font-", "");
                // IndexOf returns -1 without a dot, so "Arial" yields "font/Arial". "My.Font.ttf"
                // yields type "font/Font.ttf" but title "My", because Split keeps only the text
                // before the first dot.
                var documentType = "font/" + majorRef.Substring(majorRef.IndexOf(".") + 1);
                var document = session.Query<Document>().Where(d=>d.Id == rightId && d.Value.DocumentType == documentType).FirstOrDefault();
                if (document == null)
                {
                    var newTitle = majorRef.Split(".")[0];
                    var newDocument = session.Query<Document>().Where(d => d.Value.Title.ToUpper() == newTitle.ToUpper() && d.Value.DocumentType == documentType).FirstOrDefault();
                    if (newDocument != null)
                    {
                        var newId = newDocument.Id;
                        font.ChildNodes[0].ChildNodes[0].InnerText = "font-" + newId;
                        font.ChildNodes[0].ChildNodes[1].InnerText = majorRef;
                    }
                }
            }
            // Same lookup and rewrite as above, applied to the minor font entry.
            if (minorType.Contains("font-"))
            {
                var rightId = minorType.Replace("font-", "");
                var documentType = "font/" + minorRef.Substring(minorRef.IndexOf(".") + 1);
                var document = session.Query<Document>().Where(d => d.Id == rightId && d.Value.DocumentType == documentType).FirstOrDefault();
                if (document == null)
                {
                    var newTitle = minorRef.Split(".")[0];
                    var newDocument = session.Query<Document>().Where(d => d.Value.Title.ToUpper() == newTitle.ToUpper() && d.Value.DocumentType == documentType).FirstOrDefault();
                    if (newDocument != null)
                    {
                        var newId = newDocument.Id;
                        font.ChildNodes[1].ChildNodes[0].InnerText = "font-" + newId;
                        font.ChildNodes[1].ChildNodes[1].InnerText = minorRef;
                    }
                }
            }
        }

        /// <summary>
        /// Handles documents whose type is exactly "theme". Quotes are trimmed from both family
        /// names, e.g. "'Segoe UI'" becomes "Segoe UI". The theme is rebuilt, uploaded as a new
        /// attachment and attached to the document with a change note. All updates go through one
        /// ApplyChanges call before logging.
        /// </summary>
        public static void RemoveThemeFontFamilySingleQuotes(IStorageSession session, Microsoft.Extensions.Logging.ILogger<SharedResourcesPlugin> logger)
        {
            var themeDocs = session.Query<Document>().Where(doc => doc.Value.DocumentType == "theme").ToList();
            foreach (var themeDoc in themeDocs)
            {
                using (var oldThemeContent = ThemeType.GetThemeContent(session, themeDoc.Id))
                {
                    var info = ThemeDescriber.Describe(oldThemeContent);
                    info.MajorFontFamily = info.MajorFontFamily.Trim('\'');
                    info.MinorFontFamily = info.MinorFontFamily.Trim('\'');
                    var theme = new ThemeViewModel()
                    {
                        Id = themeDoc.Id,
                        Title = themeDoc.Value.Title,
                        Comment = themeDoc.Value.Description,
                        Info = info
                    };
                    using (var newThemeContent = theme.ToAttachmentStream())
                    {
                        var newAttachmentId = session.UploadAttachment<Document>(newThemeContent);
                        session.Update(themeDoc, newAttachmentId, "Remove theme font family single quotes", true);
                    }
                }
            }
            session.ApplyChanges();
            logger.LogInformation("Theme font family single quotes removed.");
        }

        /// <summary>
        /// Trims single quotes from the first child of each entry, the same text
        /// ModifyThemeReference reads as the type.
        /// </summary>
        public static void ModifyThemeFamily(XmlNode font, IStorageSession session)
        {
            var majorType = font.ChildNodes[0].ChildNodes[0].InnerText;
            var minorType = font.ChildNodes[1].ChildNodes[0].InnerText;
            font.ChildNodes[0].ChildNodes[0].InnerText = majorType.Trim('\'');
            font.ChildNodes[1].ChildNodes[0].InnerText = minorType.Trim('\'');
        }
    }
}
