/*
 * Side data carried by many query objects. Attribute details name a category, type, table, column
 * and value; action details carry content, supplementary content and a Do flag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;

namespace GrapeCity.Enterprise.AnalysisService.Facade
{
    public class ExtraInformation
    {
        public ExtraAttributeInfo[] ExtraAttributeInfo { get; set; }
        public ExtraActionInfo[] ExtraActionInfo { get; set; }
    }
    public class ExtraAttributeInfo
    {
        public string CategoryType { get; set; }
        public string SubCategoryType { get; set; }
        public string CSharpTypeName { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        /// <summary>
        /// Declared as object, so Newtonsoft leaves a JSON object or array here as a JToken instead
        /// of a typed value.
        /// </summary>
        public Object Value { get; set; }
    }

    public class ExtraActionInfo
    {
        public string ActionContent { get; set; }
        public string ActionSupplementCotent { get; set; }
        public Boolean Do { get; set; }
    }
}
