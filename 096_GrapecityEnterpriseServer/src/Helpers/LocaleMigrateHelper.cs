using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Services.AuditLogService;

namespace Grapecity.Enterprise.Server.Helpers
{
    /// <summary>
    /// The per-language names of document types and file extensions that ServerAsPlugin stores as
    /// DocTypeLocale/DocExtLocale rows, and the language code the document queries join them on.
    /// Written for the build from the callers in ServerAsPlugin and PortalQuery: the types and
    /// extensions are those the server and its plug-ins store, the names those the code already
    /// gives them (the same name in every language).
    /// </summary>
    public static class LocaleMigrateHelper
    {
        public class DocLocale
        {
            public string DocType { get; set; }
            public string Locale { get; set; }
            public string FriendlyName { get; set; }
        }

        /// <summary>
        /// Language codes the rows are stored under; "en" is the fallback.
        /// </summary>
        private static readonly string[] Locales = { "en", "zh", "zh-tw", "pl" };

        private static readonly string[] DocTypes =
        {
            "rdl", "rdlx", "rdlx-template", "rdlx-master", "dbd", "dsc", "smdsc", "dataset",
            "theme", "lr", "geoJson", "visual", "floorPlan", "wbp", "ipf",
            "image/jpeg", "image/bmp", "image/gif", "image/png", "image/svg",
            "font/ttf", "font/otf", "font/woff", "font/woff2", "font/svg", "font/eot", "font/webfont"
        };

        private static readonly string[] DocExts =
        {
            "rdl", "rdlx", "rdlx-template", "rdlx-master", "dbd", "dsc", "smdsc", "modelx",
            "dataset", "dst", "cdst", "sdst", "pdst", "rdlx-theme", "lr", "csv", "geojson", "floorPlan",
            "png", "jpg", "jpeg", "gif", "bmp", "svg", "ttf", "otf", "woff", "woff2", "eot", "webfont"
        };

        /// <summary>
        /// "en-US" becomes "en", "zh-CN" "zh", "zh-TW" and "tw" "zh-tw"; a code of no stored
        /// language becomes "en".
        /// </summary>
        public static string CorrectLng(string lng)
        {
            var code = (lng ?? string.Empty).Trim().ToLowerInvariant();
            if (code == "tw")
            {
                code = "zh-tw";
            }
            if (Locales.Contains(code))
            {
                return code;
            }
            var neutral = code.Split('-')[0];
            return Locales.Contains(neutral) ? neutral : "en";
        }

        public static List<DocLocale> GetDocTypeLocales()
        {
            return Locales.SelectMany(l => DocTypes.Select(t => new DocLocale
            {
                DocType = t,
                Locale = l,
                FriendlyName = AuditLogUtil.CovertDocumentTypeFriendly(t)
            })).ToList();
        }

        /// <summary>
        /// DocType holds the extension as documents store it (with its dot), FriendlyName the
        /// extension as the plug-ins declare it.
        /// </summary>
        public static List<DocLocale> GetDocExtLocales()
        {
            return Locales.SelectMany(l => DocExts.Select(e => new DocLocale
            {
                DocType = "." + e,
                Locale = l,
                FriendlyName = e
            })).ToList();
        }
    }
}
