namespace GrapeCity.Data.DataSource.Common.Abstraction.Exceptions
{
    /// <summary>
    /// Error codes named after the situation the SQL executor's function compilers report.
    /// </summary>
    public static class GcExceptionMessage
    {
        /// <summary>
        /// A multi-value expression was given to a string function that takes single values.
        /// </summary>
        public const GcErrorCode OutputParametersIsNotSupportedInInnerStringFunc = GcErrorCode.ExpCantGetMultipleValue;

        /// <summary>
        /// The string function named in the call is not one the executor knows.
        /// </summary>
        public const GcErrorCode InnerStringFuncNotExist = GcErrorCode.FunctionNameDoesNotExist;
    }
}
