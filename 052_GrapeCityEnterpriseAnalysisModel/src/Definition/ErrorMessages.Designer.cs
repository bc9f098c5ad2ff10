namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Definition
{
    using System.Globalization;
    using System.Resources;

    /// <summary>Messages of the errors found while compiling a structured query.</summary>
    internal static class ErrorMessages
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager => resourceMan ??= new ResourceManager("GrapeCity.Enterprise.Analysis.Modeling.Query.Definition.ErrorMessages", typeof(ErrorMessages).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string ArgumentCannotBeArray => ResourceManager.GetString("ArgumentCannotBeArray", Culture);

        internal static string ArgumentCannotBeNull => ResourceManager.GetString("ArgumentCannotBeNull", Culture);

        internal static string ArgumentNumberIsTooSmall => ResourceManager.GetString("ArgumentNumberIsTooSmall", Culture);

        internal static string ArgumentTypesDiffers => ResourceManager.GetString("ArgumentTypesDiffers", Culture);

        internal static string AttributeReferenceDoesNotCorrespondToPath => ResourceManager.GetString("AttributeReferenceDoesNotCorrespondToPath", Culture);

        internal static string EmptyFunctionName => ResourceManager.GetString("EmptyFunctionName", Culture);

        internal static string FunctionIsNotSupported => ResourceManager.GetString("FunctionIsNotSupported", Culture);

        internal static string IfArgumentsDataTypesDiffers => ResourceManager.GetString("IfArgumentsDataTypesDiffers", Culture);

        internal static string InconsistentArgumentTypes => ResourceManager.GetString("InconsistentArgumentTypes", Culture);

        internal static string InconsistentPath => ResourceManager.GetString("InconsistentPath", Culture);

        internal static string LiteralAndNullCannotHasPath => ResourceManager.GetString("LiteralAndNullCannotHasPath", Culture);

        internal static string NestedAggregate => ResourceManager.GetString("NestedAggregate", Culture);

        internal static string NotEvenArgumentNumber => ResourceManager.GetString("NotEvenArgumentNumber", Culture);

        internal static string NullAttributeInAttributeReference => ResourceManager.GetString("NullAttributeInAttributeReference", Culture);

        internal static string NullExpressionInGrouping => ResourceManager.GetString("NullExpressionInGrouping", Culture);

        internal static string NullFunctionName => ResourceManager.GetString("NullFunctionName", Culture);

        internal static string NullInAggregateFunction => ResourceManager.GetString("NullInAggregateFunction", Culture);

        internal static string NullParameterReference => ResourceManager.GetString("NullParameterReference", Culture);

        internal static string OneToManyPathNotAllowedInCurrentContext => ResourceManager.GetString("OneToManyPathNotAllowedInCurrentContext", Culture);

        internal static string UnexpectedParameterReference => ResourceManager.GetString("UnexpectedParameterReference", Culture);

        internal static string WrongArgumentNumber => ResourceManager.GetString("WrongArgumentNumber", Culture);

        internal static string WrongArgumentType => ResourceManager.GetString("WrongArgumentType", Culture);

        internal static string WrongDatePartValue => ResourceManager.GetString("WrongDatePartValue", Culture);

        internal static string NotValidHierarchyNumber => ResourceManager.GetString("NotValidHierarchyNumber", Culture);

        internal static string NotValidMeasureGroupNumber => ResourceManager.GetString("NotValidMeasureGroupNumber", Culture);

        internal static string NullParameterNameInSemanticQuery => ResourceManager.GetString("NullParameterNameInSemanticQuery", Culture);

        internal static string HierarchyBaseEntityIsNull => ResourceManager.GetString("HierarchyBaseEntityIsNull", Culture);

        internal static string GroupingOnBinary => ResourceManager.GetString("GroupingOnBinary", Culture);

        internal static string GroupingOnDiscouraged => ResourceManager.GetString("GroupingOnDiscouraged", Culture);

        internal static string GroupingOnAggregate => ResourceManager.GetString("GroupingOnAggregate", Culture);

        internal static string GroupingOnArray => ResourceManager.GetString("GroupingOnArray", Culture);

        internal static string NullExpressionNode => ResourceManager.GetString("NullExpressionNode", Culture);
    }
}
