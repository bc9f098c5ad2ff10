using GrapeCity.Enterprise.Server.Semantic.Migration;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts
{
    /// <summary>
    /// Represents a response to a Create method call.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "GeneralResponses.cs")]
    public class CreateResponse
    {
        /// <summary>
        /// Gets or sets a uniue id assigned to the item.
        /// </summary>
        public string Id { get; set; }
    }

    /// <summary>
    /// Response carrying the number of items.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "GeneralResponses.cs")]
    internal class CountResponse
    {
        public int Count { get; set; }
    }

    /// <summary>
    /// Response carrying an error text.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "GeneralResponses.cs")]
    internal class ErrorResponse
    {
        public string Error { get; set; }
    }

    /// <summary>
    /// Response carrying a boolean result of an operation.
    /// </summary>
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "GeneralResponses.cs")]
    internal class BoolStatusResponse
    {
        public bool Status { get; set; }
    }
}
