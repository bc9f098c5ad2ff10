namespace GrapeCity.Enterprise.Server.Semantic.Management.Controls
{
    using Resources;

    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "InputOutputProcessor.cs")]
    public static class InputOutputProcessor
    {
        /// <summary>
        /// Rejects any '&lt;' or '&gt;'. The empty string matches, because * allows zero
        /// characters.
        /// </summary>
        public static string StringValidationExpression
        {
            get
            {
                return "^[^<>]*$";
            }
        }

        public static string LogicalTableAndColumnNameValidationExpression
        {
            get
            {
                // Column and Table Names are user defined objects with the following restrictions:
                // - must not contain: < >
                // - must not contain: [ ]
                return "^[^<>\\[\\]]*$";
            }
        }
    }
}
