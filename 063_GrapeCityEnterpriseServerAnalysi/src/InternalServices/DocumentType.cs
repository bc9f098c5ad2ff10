namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    /// <summary>
    /// Storage document types the analysis services read.
    /// </summary>
    internal static class DocumentType
    {
        /// <summary>
        /// Data model documents ("modelx" files), the type the plug-in saves them under.
        /// </summary>
        public const string Model = Constants.SEMANTIC_DATA_SOURCE_DOC_TYPE;
    }
}
