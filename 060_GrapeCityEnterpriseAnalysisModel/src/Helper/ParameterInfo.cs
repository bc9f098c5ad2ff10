/*
 * Holds one parameter's data type, type, function name and calculation value type as settable
 * properties.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper
{
    internal class ParameterInfo
    {
        public DataType DataType { get; set; }
        /// <summary>
        /// Holds a System.Type object rather than a name string.
        /// </summary>
        public Type TypeName { get; set; }
        public string FunctionName { get; set; }
        public CalculationTypeEnum CalcValueType { get; set; }
    }
}
