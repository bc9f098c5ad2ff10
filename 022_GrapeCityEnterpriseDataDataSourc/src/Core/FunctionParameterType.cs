/*
 * Parameter arity kinds and explicit-schema requirement levels for functions.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    internal enum ParameterType
    {
        Required,
        Optional,
        Params
    }
    internal enum ExplicitSchemaRequirement
    {
        None,
        One,
        NoneOrOne,
        /// <summary>
        /// Both aliases equal None, which is 0, so they compare equal to it.
        /// </summary>
        NotApplicable = None,
        NoSupport = None,
    }
}
