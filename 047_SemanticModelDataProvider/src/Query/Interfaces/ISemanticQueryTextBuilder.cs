/*
 * Declares one method that turns query text into semantic query text, optionally including filters
 * and parameters.
 */
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;

namespace SemanticModelDataProvider.Query.Interfaces
{
    internal interface ISemanticQueryTextBuilder
    {
        string BuildSemanticQueryText(string queryText, bool includeFilters = false, IDataParameterCollection queryParameters = null);
    }
}
