/*
 * A table built from search results that can be merged with other tables, have its field names
 * rewritten through a callback, and become a SourceTable.
 */
using System;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal
{
    interface ITable
    {
        SourceTable ToSourceTable();
        void VerticalMerge(ITable other);
        void HorizontalMerge(ITable other);
        void OverwriteFieldNames(Func<string, int, string> overwrite);
    }
}
