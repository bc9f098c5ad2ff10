/*
 * Holds up to two filter operands and a target type name; Clone copies First and Second by
 * reference, so mutable operand objects are shared with the copy.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;

    [Serializable]
    public class FilterValue : ICloneable
    {
        public object First { get; set; }

        public object Second { get; set; }

        public string TargetType { get; set; }

        public virtual object Clone()
        {
            var result = new FilterValue() { First = First, Second = Second, TargetType = TargetType };
            return result;
        }
    }
}
