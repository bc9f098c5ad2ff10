/*
 * Supplies static helpers for report parameters and HTML export, along with the request shapes
 * they work with. Client-supplied parameter values go through ApplyParameters. It walks the
 * report's parameters in dependency order, so each parent has its values before any dependent
 * refreshes its valid values. Raw values are turned into typed ones by Parse, or expanded to every
 * valid value when a select-all marker arrives. MakeDataParameter flattens resolved values into
 * strings for the data engine. ToGetStream adapts a stream provider into the factory that the HTML
 * renderer calls for each output stream.
 */
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Def;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
using Grapecity.Enterprise.ReportingWorker.Controllers.RenderHelpers;
using Grapecity.Enterprise.WorkerApp;
using NetRs = GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    public class ReportDataRequest
    {
        public Report Definition { get; set; }
        public Dictionary<string, object[]> Parameters { get; set; }
        public string AllowedClaims;
    }

    public class SortItem
    {
        public string Expression { get; set; }
        public SortDirection Direction { get; set; }
    }

    public class SortRequest
    {
        public string DataSnapshotUri { get; set; }
        public Dictionary<int, Dictionary<string, SortItem>> SortState { get; set; }
    }

    internal static class ReportControllerImpl
    {
        /// <summary>
        /// Depth-first walk that pushes each parameter's dependents before the parameter itself, so
        /// enumerating the stack top-down yields parents before dependents. Example: top level [A,
        /// C] with B depending on A pushes B, A, C and enumerates as C, A, B.
        /// </summary>
        private static void SortParameters(NetRs.ReportParameters.ParameterCollection reportParameters, Stack<Parameter> sortedParameters, HashSet<string> hashParameters)
        {
            foreach (var parameter in reportParameters)
            {
                // A name is only recorded after its dependents are pushed, and the check here
                // keeps a parameter that is reachable from several parents from being pushed
                // twice.
                if (hashParameters.Contains(parameter.Name))
                {
                    continue;
                }

                SortParameters(parameter.DependentParameters, sortedParameters, hashParameters);

                sortedParameters.Push(parameter);
                hashParameters.Add(parameter.Name);
            }
        }

        /// <summary>
        /// The Stack is returned as is, and enumerating it reads from the top without popping,
        /// which gives the dependency order described above.
        /// </summary>
        public static IEnumerable<Parameter> SortParameters(this NetRs.ReportParameters.ParameterCollection parameters)
        {
            var sortedParameters = new Stack<Parameter>();
            var hashParameters = new HashSet<string>();

            SortParameters(parameters, sortedParameters, hashParameters);

            return sortedParameters;
        }

        /// <summary>
        /// Recognises the select-all marker whether the value came from System.Text.Json as a
        /// JsonElement or from Newtonsoft as a JObject; a null value or any other shape yields
        /// false.
        /// </summary>
        private static bool IsSelectAllValue(this object value)
        {
            if (value is JsonElement jsonElement 
                && jsonElement.ValueKind == JsonValueKind.Object
                && jsonElement.TryGetProperty("selectAll", out var prop))
            {
                return prop.ToString() == "$selectAll";
            }
            if (value is JObject jobj)
            {
                return jobj["selectAll"]?.Value<string>() == "$selectAll";
            }
            return false;
        }

        /// <summary>
        /// Parameters missing from the dictionary keep their current values, and a null dictionary
        /// only runs the final check. The method returns true only when every parameter's State
        /// equals 0.
        /// </summary>
        public static bool ApplyParameters(this NetRs.ReportParameters.ParameterCollection reportParameters,
            Dictionary<string, object[]>? parameterValues)
        {
            if (parameterValues != null)
            {
                foreach (var p in reportParameters.SortParameters())
                {
                    if (parameterValues.TryGetValue(p.Name, out var values))
                    {
                        p.Values.Clear();
                        // An empty array for a blank-allowed parameter becomes a single empty
                        // string, because Parse with String and "" returns "".
                        if (p.AllowBlank && values.Length == 0)
                        {
                            p.Values.Add(new ParameterValue
                            {
                                Value = Parse(ParameterType.String, String.Empty)
                            });
                        }
                        else
                        {
                            // Only the first value is checked for the marker; an empty array gives
                            // null here, which the extension accepts and reports as false.
                            bool isSelectAll = values.FirstOrDefault().IsSelectAllValue();

                            if (isSelectAll)
                            {
                                // Valid values are refreshed after parents have been applied, and
                                // clearing again leaves Values holding exactly the ValidValues
                                // list.
                                p.RefreshParameterValues();

                                p.Values.Clear();
                                p.Values.AddRange(p.ValidValues.Cast<ParameterValue>().ToArray());
                            }
                            else
                            {
                                p.Values.AddRange(Array.ConvertAll(values, v => new ParameterValue { Value = Parse(p.DataType, v) }));
                            }
                        }
                    }
                }
            }

            return reportParameters.All(p => p.State == 0);
        }

        /// <summary>
        /// The definition is looked up by name, ignoring case, and First throws if no parameter
        /// matches. A multi-value parameter gets a string array, and otherwise the first string is
        /// used, or null when there are no values.
        /// </summary>
        public static DataParameter MakeDataParameter(string parameterName, List<NetRs.Data.ReportParameterInfo<Variant>> pValues, GrapeCity.ActiveReports.PageReportModel.ReportParameterCollection reportParameters)
        {
            Func<string, string, bool> strEquals = StringComparer.InvariantCultureIgnoreCase.Equals;
            object parameterValue;

            var values = pValues.Select(v => Convert.ToString(v.Value.ToObject())).ToArray();

            if (reportParameters.First(p => strEquals(p.Name, parameterName)).MultiValue)
            {
                parameterValue = values;
            }
            else
            {
                parameterValue = values.FirstOrDefault();
            }

            var paramValue = new DataParameter(parameterName, parameterValue);

            return paramValue;
        }

        /// <summary>
        /// The value is formatted as an invariant string first and then converted by type. A
        /// FormatException falls back to that string, so Integer "42" gives 42L while "abc" stays
        /// "abc". Null returns null.
        /// </summary>
        private static object Parse(NetRs.ReportParameters.ParameterType type, object paramValue)
        {
            if (paramValue == null)
            {
                return null;
            }

            var value = string.Format(CultureInfo.InvariantCulture, "{0}", paramValue);

            try
            {
                switch (type)
                {
                    case NetRs.ReportParameters.ParameterType.Boolean:
                        return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    case NetRs.ReportParameters.ParameterType.DateTime:
                        // A DateTimeEx yields its date directly. Anything else is first tried as a
                        // dynamic date expression relative to now in the current culture, then
                        // parsed with invariant culture.
                        if (paramValue is DateTimeEx dateValue)
                        {
                            return dateValue.DateValue;
                        }
                        var dynamicValue = DynamicDateEvaluator.Evaluate(value, DateTime.Now, DateDomain.DateTime,
                            CultureInfo.CurrentCulture);
                        if (dynamicValue.HasValue)
                        {
                            return dynamicValue;
                        }
                        return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    case NetRs.ReportParameters.ParameterType.Integer:
                        return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    case NetRs.ReportParameters.ParameterType.Float:
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    // A DateTimeEx passed for a string parameter yields its string form, and every
                    // other value falls through to the formatted string.
                    case NetRs.ReportParameters.ParameterType.String:
                        if (paramValue is DateTimeEx strValue)
                        {
                            return strValue.StrValue;
                        }
                        break;
                }
            }
            catch (FormatException)
            {
            }

            return value;
        }

        /// <summary>
        /// The first call finds no primary stream and creates it. Later calls create secondary
        /// streams named after info.Name, each wrapped with its URI for the renderer.
        /// </summary>
        internal static Func<HtmlStreamInfo, HtmlStream> ToGetStream(this IStreamProvider streamProvider)
        {
            return (info) =>
            {
                var streamInfo = streamProvider.GetPrimaryStream() == null
                    ? streamProvider.CreatePrimaryStream(info.MimeType, GetFormatType(info.MimeType))
                    : streamProvider.CreateSecondaryStream(info.Name, info.MimeType, GetFormatType(info.MimeType));
                return new HtmlStream(streamInfo.OpenStream(), streamInfo.Uri);
            };
        }

        /// <summary>
        /// Takes the subtype and drops any suffix, so "image/svg+xml" gives "svg" and "text/html"
        /// gives "html". A MIME type without '/' throws IndexOutOfRangeException.
        /// </summary>
        internal static string GetFormatType(string mimeType)
        {
            return mimeType.Split('/')[1].Split('+')[0];
        }
    }
}
