using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts
{
    /// <summary>
    /// Specifies parameter value conditions to be used on the client side editor.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "ModelEditorContract.cs")]
    public enum ParameterValidValuesDomain
    {
        /// <summary>
        /// Allow any value.
        /// </summary>
        AnyValue,

        /// <summary>
        /// Choose value from the database.
        /// </summary>
        FromTheDatabase,

        /// <summary>
        /// Choose value from a list.
        /// </summary>
        FromAList
    }

    /// <summary>
    /// Lists the kinds of attribute the model editor works with. Members take implicit values 0, 1
    /// and 2 in declaration order, so inserting or reordering them changes the value of every
    /// member after the change.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "ModelEditorContract.cs")]
    public enum AttributeType
    {
        /// <summary>
        /// Attribute bound to a database column.
        /// </summary>
        DatabaseColumn,
        /// <summary>
        /// Attribute that refers to a related entity.
        /// </summary>
        RelatedEntity,
        /// <summary>
        /// Attribute computed from an expression.
        /// </summary>
        Expression
    }

    /// <summary>
    /// The actual semantic model validation status.
    /// </summary>
    [MigrationInfo(
        releaseVersion: "ARS 12.2 release",
        solutionName: "ars9.sln",
        projectName: "RestApi",
        fileName: "ModelEditorContract.cs")]
    public enum ValidationStatus
    {
        /// <summary>
        /// Default value, since it is zero.
        /// </summary>
        Success,
        Warning,
        Error
    }
}
