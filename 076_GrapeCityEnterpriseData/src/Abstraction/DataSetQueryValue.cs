/*
 * Pairs a parameter identifier and name with a value and a target type name; Clone copies all four
 * by assignment.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;

    [Serializable]
    public class DataSetQueryValue : ICloneable
    {
        public string ParameterIdentifier { get; set; }
        public string ParameterName { get; set; }
        /// <summary>
        /// Typed as object, so Clone copies only the reference, and a mutable value ends up shared
        /// by the original and the copy.
        /// </summary>
        public object Value { get; set; }

        public string TargetType { get; set; }
        public virtual object Clone()
        {
            var result = new DataSetQueryValue()
            {
                ParameterIdentifier = ParameterIdentifier,
                ParameterName = ParameterName,
                Value = Value,
                TargetType = TargetType,
            };
            return result;
        }
    }
}
