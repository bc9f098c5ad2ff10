/*
 * Sort direction with only two values, Asc and Desc; the JSON attributes map them to the strings
 * "ascending" and "descending", and the aliases below reuse those two values.
 */
using System.Linq.Expressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum OrderEnum
    {
        [System.Runtime.Serialization.EnumMember(Value = "ascending")]
        Asc,
        [System.Runtime.Serialization.EnumMember(Value = "descending")]
        Desc,

        // Other spellings of the same kinds.
        ASC = Asc,
        Descending = Desc,
        DESC = Desc
    }
}
