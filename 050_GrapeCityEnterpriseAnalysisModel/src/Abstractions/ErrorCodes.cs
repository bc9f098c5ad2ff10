namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// Codes of IntegrityValidationException, named after the messages of its error table.
    /// </summary>
    public static class ErrorCodes
    {
        public const int EmptyIdSet = 96001;
        public const int EmptyEntityIdSet = 96002;
        public const int EmptyEntityNameSet = 96003;
        public const int DupEntityNameFound = 96004;
        public const int DupIdFound = 96005;
        public const int EmptyRelationIdSet = 96007;
        public const int EmptyRelationNameSet = 96008;
        public const int DupRelationNameFound = 96009;
        public const int EmptyAttributeIdWithEmptyName = 96010;
        public const int EmptyAttributeIdWithNameSet = 96011;
        public const int EmptyAttributeNameWithIdSet = 96012;
        public const int DupAttributeNameFound = 96013;
        public const int NoEntity = 96014;
        public const int NoAttribute = 96015;
        public const int NoSourceAttribute = 96018;
        public const int NoTargetAttribute = 96019;
        public const int SourceAttributeNotFound = 96020;
        public const int TargetAttributeNotFound = 96021;
        public const int AttributeBothSourceAndTarget = 96022;
        public const int DataAnalysisModelNull = 96024;
        public const int ModelNull = 96025;
        public const int DatasourceNull = 96026;
        public const int EmptyConnectionString = 96027;
        public const int EmptyProvider = 96028;
        public const int EmptyDocId = 96029;
        public const int InvalidM2MRelationRefAttribute = 96031;
        public const int OneToOneRelationNotAllowed = 96033;
        public const int EmptyEntityBinding = 96034;
        public const int EmptyAttributeBinding = 96035;
        public const int SemanticLoop = 96036;
        public const int UnmatchedRelationAttributeCount = 96037;
        public const int SourceAttributesPointMultipleEntities = 96038;
        public const int TargetAttributesPointMultipleEntities = 96039;
        public const int SecurityFilterHasNoSourceAttribute = 96041;
        public const int SecurityFilterHasInvalidSourceAttribute = 96042;
        public const int SecurityFilterEmptyContextPropertyName = 96043;
        public const int AttributeNotUnique = 96045;
    }
}
