/*
 * Event data carrying a provider string that is set once in the constructor and exposed read-only.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class ResolveEventArgs : EventArgs
    {
        private readonly string _provider;

        public ResolveEventArgs(string provider)
        {
            _provider = provider;
        }

        public string Provider => _provider;
    }
}
