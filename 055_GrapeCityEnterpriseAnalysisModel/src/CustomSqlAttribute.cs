/*
 * An attribute defined by an expression instead of a database column: it has no column name, and
 * its query text is the model attribute's binding.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    class CustomSqlAttribute : Attribute, IQueryAttribute
    {
        internal CustomSqlAttribute(string name, GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IAttribute col) : base(name, col, null)
        {
        }

        public string QueryText { get => _column.Binding; }
    }
}
