namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    /// <summary>
    /// Поле в таблице.
    /// </summary>
    public abstract class Field
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        /// </summary>
        /// <param name="name">Field name.</param>
        protected Field(string name)
        {
            // The name is kept as given, with no null or empty check, and being readonly it cannot
            // change after construction.
            _name = name;
        }

        private readonly string _name;

        /// <summary>
        /// Field name.
        /// </summary>
        public string Name => _name;
    }
}
