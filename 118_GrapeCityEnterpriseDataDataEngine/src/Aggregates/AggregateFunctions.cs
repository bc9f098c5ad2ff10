using System;

namespace GrapeCity.Enterprise.Data.DataEngine.Aggregates
{
    /// <summary>
    /// Maps the function name of an aggregate expression to the aggregate the engine can carry.
    /// </summary>
    public static class AggregateFunctions
    {
        /// <summary>
        /// Names match the enum members in any letter case ("Sum", "avg"); any other function,
        /// such as CountDistinct, gives None because its partial results cannot be combined.
        /// </summary>
        public static AggregateFunction Parse(string functionName)
        {
            return Enum.TryParse(functionName, true, out AggregateFunction function) && Enum.IsDefined(typeof(AggregateFunction), function)
                ? function
                : AggregateFunction.None;
        }
    }
}
