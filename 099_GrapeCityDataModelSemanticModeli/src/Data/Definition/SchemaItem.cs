/*
 * Declares the abstract base for schema items, each carrying a name fixed at construction.
 */
namespace GrapeCity.DataModel.SemanticModeling.Data.Definition
{
    public abstract class SchemaItem
    {
        protected SchemaItem(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
