namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Builder
{
    /// <summary>
    /// Abstract, so instances come only from subclasses through the protected constructor.
    /// </summary>
    public abstract class Field
    {
        private readonly string _name;

        /// <summary>
        /// The name is stored unchecked, so null or empty values pass through.
        /// </summary>
        protected Field(string name)
        {
            _name = name;
        }

        public string Name => _name;

    }
}
