/*
 * Plain data classes describing an upload manifest: a default theme name, category definitions,
 * settings for each file and pairs of old and new names, with no logic of their own.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    class UploadManifest
    {
        public string DefaultThemeName { get; set; }

        /// <summary>
        /// Each list property starts as an empty list, so a new instance holds no null collections
        /// until one is assigned.
        /// </summary>
        public List<UploadCategory> Categories { get; set; } = new List<UploadCategory>();

        public List<UploadFile> Files { get; set; } = new List<UploadFile>();

        public List<UploadName> Names { get; set; } = new List<UploadName>();
    }

    class UploadCategory
    {
        public string Name { get; set; }

        public string IconCssClass { get; set; }

        public string Color { get; set; }

        public string UrlName { get; set; }

        public string ParentCategoryName { get; set; }
    }

    class UploadFile
    {
        public string Name { get; set; }

        public List<string> Permissions { get; set; } = new List<string>();

        public List<string> Categories { get; set; } = new List<string>();

        public bool IsFavorite { get; set; }

        public bool IsHome { get; set; }
    }

    class UploadName
    {
        public string OldName { get; set; }

        public string NewName { get; set; }
    }
}
