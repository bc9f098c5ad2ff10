namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Lists the procedure parameter validation modes.
    /// </summary>
    public enum EntityProcedureUiParameterValidValuesDomain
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
        FromAList,

        NONE = AnyValue,

        LOOKUP = FromTheDatabase,

        ENUMERATION = FromAList
    }
}
