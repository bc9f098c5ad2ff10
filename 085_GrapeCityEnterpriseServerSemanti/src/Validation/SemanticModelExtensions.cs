/*
 * Reads an optional integer command timeout from a semantic model's custom properties, looked up
 * by a fixed property name.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.Validation
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Validation", "semanticModelExtensions.cs")]
    internal static class SemanticModelExtensions
    {
        private const string CommandTimeoutPropertyName = "CommandTimeout";

        public static int? GetCommandTimeout(this SemanticModel model) {
            int? result = null;
            var commandTimeoutArgument = model.CustomProperties.Find(CommandTimeoutPropertyName);
            // A missing property, or a value that is not a boxed int (for example the string
            // "30"), leaves the result null instead of throwing.
            if (commandTimeoutArgument?.Value is int) {
              result = (int)commandTimeoutArgument.Value;
            }
            return result;
        }
    }
}
