// Stand-in for GrapeCity.Documents.Pdf (the maker's PDF library, not served): a document of pages
// that images are drawn on, optionally encrypted with owner/user passwords, written by PDFsharp.
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using GrapeCity.Documents.Pdf.Security;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace GrapeCity.Documents.Pdf
{
    public class GcPdfDocument
    {
        private readonly PdfDocument _document = new PdfDocument();

        /// <summary>
        /// The stand-in knows no licence key: every document is made as an unlicensed (evaluation)
        /// one, which its document information says.
        /// </summary>
        public GcPdfDocument(string licenseKey)
        {
            _document.Info.Creator = "GrapeCity.Documents.Pdf stand-in (unlicensed)";
        }

        public ImageOptions ImageOptions { get; } = new ImageOptions();

        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Fastest;

        public SecurityOptions Security { get; } = new SecurityOptions();

        /// <summary>
        /// Adds a page at the end; its size may be set afterwards.
        /// </summary>
        public Page NewPage()
        {
            return new Page(_document.AddPage());
        }

        /// <summary>
        /// Writes the whole document; an incremental update of an existing file is not done by the
        /// stand-in.
        /// </summary>
        public void Save(Stream stream, bool incrementalUpdate = false)
        {
            if (incrementalUpdate)
            {
                throw new NotSupportedException("Incremental update is not supported.");
            }
            _document.Options.FlateEncodeMode = CompressionLevel switch
            {
                CompressionLevel.NoCompression => PdfFlateEncodeMode.BestSpeed,
                CompressionLevel.Optimal or CompressionLevel.SmallestSize => PdfFlateEncodeMode.BestCompression,
                _ => PdfFlateEncodeMode.Default
            };
            Security.EncryptHandler?.Apply(_document);
            _document.Save(stream, false);
        }
    }

    /// <summary>
    /// How images are stored. PDFsharp keeps each image in the encoding it was read in (JPEG as
    /// JPEG, PNG and BMP losslessly), so Format is not applied to images read from other encodings.
    /// </summary>
    public class ImageOptions
    {
        public enum ImageFormat
        {
            Default,
            Png,
            Jpeg
        }

        public ImageFormat Format { get; set; } = ImageFormat.Default;
    }

    public class SecurityOptions
    {
        public StandardSecurityHandlerRev4 EncryptHandler { get; set; }
    }

    public class Page
    {
        private readonly PdfPage _page;

        internal Page(PdfPage page)
        {
            _page = page;
            Graphics = new GcPdfGraphics(page);
        }

        /// <summary>Page size in points.</summary>
        public SizeF Size
        {
            get => new SizeF((float)_page.Width.Point, (float)_page.Height.Point);
            set
            {
                _page.Width = XUnit.FromPoint(value.Width);
                _page.Height = XUnit.FromPoint(value.Height);
            }
        }

        public GcPdfGraphics Graphics { get; }
    }

    public class GcPdfGraphics
    {
        private readonly PdfPage _page;

        internal GcPdfGraphics(PdfPage page)
        {
            _page = page;
        }

        /// <summary>
        /// Draws the image stretched into the bounds, given in points from the page's top left.
        /// </summary>
        public void DrawImage(Drawing.Image image, RectangleF bounds)
        {
            using (var graphics = XGraphics.FromPdfPage(_page, XGraphicsPdfPageOptions.Append))
            {
                graphics.DrawImage(image.XImage, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }
    }
}

namespace GrapeCity.Documents.Pdf.Security
{
    /// <summary>
    /// What a user who opens the document with the user password may change.
    /// </summary>
    [Flags]
    public enum EditingPermissions
    {
        None = 0,
        NotEditable = None,
        FillIn = 1,
        ModifyOther = 2,
        ExtractForAccessibility = 4
    }

    /// <summary>
    /// Standard security handler, revision 4 (128-bit AES).
    /// </summary>
    public class StandardSecurityHandlerRev4
    {
        public string OwnerPassword { get; set; }

        public string UserPassword { get; set; }

        public EditingPermissions EditingPermissions { get; set; } = EditingPermissions.None;

        internal void Apply(PdfDocument document)
        {
            var settings = document.SecuritySettings;
            document.SecurityHandler.SetEncryptionToV4UsingAES(true);
            settings.OwnerPassword = OwnerPassword ?? string.Empty;
            settings.UserPassword = UserPassword ?? string.Empty;
            settings.PermitFormsFill = EditingPermissions.HasFlag(EditingPermissions.FillIn);
            settings.PermitModifyDocument = EditingPermissions.HasFlag(EditingPermissions.ModifyOther);
            settings.PermitAnnotations = EditingPermissions.HasFlag(EditingPermissions.ModifyOther);
            settings.PermitAssembleDocument = EditingPermissions.HasFlag(EditingPermissions.ModifyOther);
            // PDFsharp has no switch for extraction for accessibility alone; general content
            // extraction stays refused.
            settings.PermitExtractContent = false;
        }
    }
}
