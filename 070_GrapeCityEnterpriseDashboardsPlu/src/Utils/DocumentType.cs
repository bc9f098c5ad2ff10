namespace GrapeCity.Enterprise.Dashboards.Plugin.Utils
{
    /// <summary>
    /// The kinds of documents a dashboard uses, as reported in error models.
    /// </summary>
    public enum DocumentType
    {
        Unknown,
        Dashboard,
        Dataset,
        Image,
        GeoJson,
        FloorPlan
    }

    public static class DocumentTypes
    {
        /// <summary>
        /// Maps a stored document type key ("dbd", a dataset kind, "image/…", "geoJson",
        /// "floorPlan") to its DocumentType; any other key is Unknown.
        /// </summary>
        public static DocumentType GetDocumentTypeEnum(string documentType)
        {
            switch (documentType)
            {
                case null:
                    return DocumentType.Unknown;
                case "dbd":
                    return DocumentType.Dashboard;
                case "dataset":
                case "dst":
                case "cdst":
                case "sdst":
                case "pdst":
                case "smdsc":
                    return DocumentType.Dataset;
                case "geoJson":
                    return DocumentType.GeoJson;
                case "floorPlan":
                    return DocumentType.FloorPlan;
                default:
                    return documentType.StartsWith("image") ? DocumentType.Image : DocumentType.Unknown;
            }
        }
    }
}
