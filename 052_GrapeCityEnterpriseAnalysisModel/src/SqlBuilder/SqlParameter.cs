/*
 * Wraps a query-definition Parameter as a SqlExpression. Its name, value, data type and null/blank
 * flags are read from that parameter on each access, not copied.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder
{
    sealed class SqlParameter : SqlExpression
    {
        private readonly Parameter _parameter;

        /// <summary>
        /// The base call passes false, so the expression is not marked as a field. A null parameter
        /// is rejected because every property dereferences it.
        /// </summary>
        public SqlParameter(string fieldName, Parameter parameter)
            : base(fieldName, false)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
            _parameter = parameter;
        }

        public string ParameterName { get { return _parameter.Name; } }
        public object ParameterValue { get { return _parameter.Value; } }
        public DataType DataType { get { return _parameter.DataType; } }
        public bool Nullable { get { return _parameter.Nullable; } }
        public bool AllowBlank { get { return _parameter.AllowBlank; } }
    }
}
