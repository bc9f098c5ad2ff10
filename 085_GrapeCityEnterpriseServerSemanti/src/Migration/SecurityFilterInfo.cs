namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Security filter info, as the security filter editor shows it.
    /// </summary>
    public sealed class SecurityFilterInfo
    {
        public string FilterName { get; set; }

        public string AttributeId { get; set; }

        public string AttributeName { get; set; }

        public string ExistingAttributeId { get; set; }

        public string ExistingAttributeName { get; set; }

        public string FunctionName { get; set; }

        public string UserContextKey { get; set; }

        public string RefCounterMessage { get; set; }

        public bool IsNewFilter { get; set; }
    }
}
