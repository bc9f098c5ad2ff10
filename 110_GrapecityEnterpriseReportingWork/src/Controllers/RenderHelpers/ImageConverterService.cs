/*
 * Filters images for rendering: an image with a stream and a PNG, JPEG, GIF, BMP or SVG MIME type
 * passes through unchanged, and anything else becomes an empty ImageInfo.
 */
using System;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers
{
    internal class ImageConverterService : IImageConverterService
    {
        public ImageInfo Convert(ImageInfo imageInfo)
        {
            if (imageInfo?.Stream == null)
                return new ImageInfo();
            // The comparison is exact and case-sensitive, so "image/PNG" gets the empty result.
            if (imageInfo.MimeType == "image/png" ||
                imageInfo.MimeType == "image/jpeg" ||
                imageInfo.MimeType == "image/gif" ||
                imageInfo.MimeType == "image/bmp" ||
                imageInfo.MimeType == "image/svg+xml")
                return imageInfo;

            return new ImageInfo();
        }

    }


}
