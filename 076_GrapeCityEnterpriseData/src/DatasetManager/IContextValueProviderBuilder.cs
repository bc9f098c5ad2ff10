using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;
using GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Builds context value providers from a query's column schema and parameter, and supplies a
    /// function that decodes a string into a value.
    /// </summary>
    public interface IContextValueProviderBuilder
    {
        IContextValueProvider[] BuildProvider(IReadOnlyList<(string ColumnName, ColumnLogicalDataType LogicalDataType, Type RemoteDbDataType)> columnSchema, FennetixQueryParameter queryParameter);

        Func<string, object> CreateDecoder();
    }
}
