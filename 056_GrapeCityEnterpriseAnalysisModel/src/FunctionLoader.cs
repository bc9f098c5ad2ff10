/*
 * Base for the classes that fill the DaxFunctionManager registry: a subclass lists its builders in
 * RegisteredFunctions, and the protected helpers forward each builder type to the manager's static
 * registration.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal abstract class FunctionLoader
    {
        private DaxFunctionManager          _functins;
        
        internal abstract void RegisteredFunctions();

        protected DaxFunctionManager Functions
        {
            get
            {
                return _functins;
            }
        }

        internal FunctionLoader()
        {
            // When Load creates the loader inside the manager's static constructor, the instance
            // has already been assigned, so this is not null.
            _functins = DaxFunctionManager.DaxFunctions;
        }

        protected void Registered<T>() where T : IDaxFunctionBuilder, new()
        {
            DaxFunctionManager.Registered<T>();
        }

        protected void RegisteredOperator<T>() where T : IDaxOperatorFunctionBuilder, new()
        {
            DaxFunctionManager.RegisteredOperator<T>();
        }
    }
}
