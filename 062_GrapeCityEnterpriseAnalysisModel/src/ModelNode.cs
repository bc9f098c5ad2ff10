/*
 * Base of model objects; it gives each a parent link that only this assembly can set.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Model
{
    public abstract class ModelNode
    {
        protected ModelNode()
        {
        }

        public ModelNode Parent
        {
            get;
            internal set;
        }
    }
}
