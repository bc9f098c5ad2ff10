/*
 * Builds the static table of export formats once per process, mapping a format name to its
 * ExtensionConfig, and sets the fallback format and the encoding name recognised for UTF-8 without
 * a byte order mark. Lookups go through GetExtensionConfig, and request settings are layered over
 * each entry's DefaultSettings by GetOverridenSettings, so the values here are only defaults.
 * Every entry uses the pass-through Prerender except txt, which uses PrerenderTxt to build its
 * text layout.
 */
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    public partial class ExportController
    {
        /// <summary>
        /// The static constructor runs before any static member of ExportController is first used,
        /// so these readonly fields, declared without initializers, including
        /// DefaultRenderExtension from the other partial file, are set before any request reads
        /// them.
        /// </summary>
        static ExportController()
        {
            // GetExtensionConfig falls back to this key when neither the route nor the payload
            // names a format.
            DefaultRenderExtension = "html";
            // Keys use OrdinalIgnoreCase, so "PDF" or "exceldata" find the same entries as "pdf"
            // and "excelData"; an unknown name finds no entry and the actions answer 400. The
            // nested DefaultSettings = { ... } syntax calls Add on the collection that the field
            // initializer already created rather than assigning a new one, and entries without it,
            // such as image and csv, keep an empty collection.
            Extensions = new Dictionary<string, ExtensionConfig>(StringComparer.OrdinalIgnoreCase)
            {
                {
                    "excel",
                    new ExtensionConfig
                    {
                        FileExtension = ".xlsx",
                        Export = ExportExcel,
                        Prerender = Prerender,
                        DefaultSettings = {
                            {"MultiSheet", "true" },
                            {"RenderMode", "Paginated" },
                            {"UseDefaultPalette", "true" }
                        },
                        ForceCancel = false,
                        ContentType = "message/rfc822"
                    }
                },
                {
                    "excelData",
                    new ExtensionConfig()
                    {
                        FileExtension = ".xlsx",
                        Export = ExportExcelData,
                        Prerender = Prerender,
                        DefaultSettings =
                        {
                            { "FileFormat", "Xlsx" },
                            { "OpenXmlStandard", "Transitional" },
                            { "UseCompression", "true" },
                            { "RightToLeft", "false" },
                            { "AllowImages", "true" },
                            { "AutoRowsHeight", "false" },
                        },
                        ForceCancel = false,
                        ContentType = "message/rfc822",
                    }
                },
                {
                    "image",
                    new ExtensionConfig
                    {
                        FileExtension = ".zip",
                        Export = ExportImage,
                        Prerender = Prerender,
                        ForceCancel = false,
                        ContentType = "application/zip"
                    }
                },
                {
                    "html",
                    new ExtensionConfig
                    {
                        FileExtension = ".zip",
                        Export = ExportHtml,
                        Prerender = Prerender,
                        DefaultSettings = { { "Mode", "Galley" } },
                        ForceCancel = false,
                        ContentType = "application/zip"
                    }
                },
                {
                    "pdf",
                    new ExtensionConfig
                    {
                        FileExtension = ".pdf",
                        Export = ExportPdf,
                        Prerender = Prerender,
                        DefaultSettings = { { "EmbedFonts", "Partial" } },
                        ForceCancel = false,
                        ContentType = "application/pdf"
                    }
                },
                {
                    "csv",
                    new ExtensionConfig
                    {
                        FileExtension = ".csv",
                        Export = ExportCsv,
                        Prerender = Prerender,
                        ForceCancel = false,
                        ContentType = "text/csv"
                    }
                },
                {
                    "txt",
                    new ExtensionConfig()
                    {
                        FileExtension = ".txt",
                        Export = ExportTxt,
                        Prerender = PrerenderTxt,
                        ForceCancel = false,
                        ContentType = "text/plain"
                    }
                },
                {
                    "json",
                    new ExtensionConfig
                    {
                        FileExtension = ".json",
                        Export = ExportJson,
                        Prerender = Prerender,
                        DefaultSettings = { { "Formatted", "true" } },
                        ForceCancel = false,
                        ContentType = "application/json"
                    }
                },
                {
                    "docx",
                    new ExtensionConfig()
                    {
                        FileExtension = ".docx",
                        Export = ExportDocx,
                        Prerender = Prerender,
                        DefaultSettings = {
                            { "FileFormat", "OOXML"},
                        },
                        ForceCancel = false,
                        ContentType = "message/rfc822"
                    }
                },
                { "xml",
                    new ExtensionConfig()
                    {
                        FileExtension = ".xml",
                        Export = ExportXml,
                        Prerender = Prerender,
                        DefaultSettings =
                        {
                            {"OutputHiddenMatrixMembers", "true" },
                        },
                        ForceCancel = false,
                        ContentType = "application/xml"
                    }
                }
            };
            // GetEncoding compares the request's Encoding setting against this name ignoring case;
            // any other name is handed to Encoding.GetEncoding.
            _utf8WithoutBom = "utf-8-without-BOM";
        }

        /// <summary>
        /// Not replaced after the static constructor; per-request changes are made on clones from
        /// GetOverridenExtensionConfig, though those clones still share each entry's
        /// DefaultSettings.
        /// </summary>
        private static readonly Dictionary<string, ExtensionConfig> Extensions;
        private static readonly string _utf8WithoutBom;
    }
}
