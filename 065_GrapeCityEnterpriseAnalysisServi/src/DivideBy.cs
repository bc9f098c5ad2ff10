/*
 * How a calculation divides its rows, and the columns it divides them by.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class DivideBy
    {
        public DivideTypeEnum Type { get; set; }
        public Column[] Columns { get; set; }
    }
}
