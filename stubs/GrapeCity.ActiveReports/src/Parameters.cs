// Stand-in for GrapeCity.ActiveReports.Core.Rendering.ReportParameters (the maker's reporting
// engine): run-time report parameters built from the definition's ReportParameters. Values and
// valid values given as constants in the definition are taken; those from data sets need the
// engine's query run and stay empty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
    public enum ParameterType
    {
        String,
        Boolean,
        DateTime,
        Integer,
        Float
    }

    public class ParameterValue
    {
        public object Value { get; set; }

        public string Label { get; set; }
    }

    public class ParameterValueCollection : List<ParameterValue>
    {
    }

    public class Parameter
    {
        private readonly ReportParameter _definition;

        internal Parameter(ReportParameter definition)
        {
            _definition = definition;
            Name = definition.Name;
            DataType = (ParameterType)(int)definition.DataType;
            AllowBlank = definition.AllowBlank;
            Nullable = definition.Nullable;
            MultiValue = definition.MultiValue;
            Prompt = definition.Prompt;
            foreach (var value in definition.DefaultValue?.Values ?? new List<ExpressionInfo>())
            {
                Values.Add(new ParameterValue { Value = value.EvalConst() });
            }
            RefreshParameterValues();
        }

        public string Name { get; }

        public ParameterType DataType { get; }

        public bool AllowBlank { get; }

        public bool Nullable { get; }

        public bool MultiValue { get; }

        public string Prompt { get; }

        public ParameterValueCollection Values { get; } = new ParameterValueCollection();

        public ParameterValueCollection ValidValues { get; } = new ParameterValueCollection();

        public ParameterCollection DependentParameters { get; } = new ParameterCollection();

        /// <summary>
        /// The value, or for a multi-value parameter the array of values.
        /// </summary>
        public object CurrentValue => MultiValue ? Values.Select(v => v.Value).ToArray() : Values.FirstOrDefault()?.Value;

        /// <summary>
        /// 0 when the parameter has a usable value: one or more values, a null value where null is
        /// allowed, a blank string where blank is allowed; 1 otherwise.
        /// </summary>
        public int State
        {
            get
            {
                if (Values.Count == 0) return 1;
                if (Values.Any(v => v.Value == null) && !Nullable) return 1;
                if (Values.Any(v => v.Value is string s && s.Length == 0) && !AllowBlank && DataType == ParameterType.String) return 1;
                return 0;
            }
        }

        public void RefreshParameterValues()
        {
            ValidValues.Clear();
            foreach (var value in _definition.ValidValues?.ParameterValues ?? new List<ParameterValueDefinition>())
            {
                var v = value.Value?.EvalConst();
                ValidValues.Add(new ParameterValue { Value = v, Label = Convert.ToString(value.Label?.EvalConst() ?? v, CultureInfo.InvariantCulture) });
            }
        }

        internal IEnumerable<string> ReferencedParameters()
        {
            var text = _definition.Element.ToString();
            return Regex.Matches(text, @"Parameters!(\w+)").Select(m => m.Groups[1].Value).Distinct();
        }
    }

    public class ParameterCollection : List<Parameter>
    {
    }

    public class ReportParameterException : Exception
    {
        public enum ErrorCodes
        {
            CyclicParameterDependent
        }

        public ReportParameterException(ErrorCodes errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ErrorCodes ErrorCode { get; }
    }

    public class ParametersManager
    {
        internal ParametersManager(Report report)
        {
            foreach (var definition in report.ReportParameters)
            {
                Parameters.Add(new Parameter(definition));
            }
            // A parameter whose definition refers to Parameters!X is a dependent of X.
            foreach (var parameter in Parameters)
            {
                foreach (var name in parameter.ReferencedParameters().Where(n => n != parameter.Name))
                {
                    Parameters.FirstOrDefault(p => p.Name == name)?.DependentParameters.Add(parameter);
                }
            }
            CheckCycles();
        }

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        /// <summary>
        /// Field values of a data-set driven parameter: they come from the engine's query run.
        /// </summary>
        public IEnumerable<object[]> GetData(Parameter parameter, ExpressionInfo[] fields)
        {
            throw StandIn.NotAvailable("Parameter data query");
        }

        private void CheckCycles()
        {
            var state = new Dictionary<Parameter, int>();
            void Visit(Parameter p)
            {
                if (state.TryGetValue(p, out var s))
                {
                    if (s == 1) throw new ReportParameterException(ReportParameterException.ErrorCodes.CyclicParameterDependent, $"Parameter '{p.Name}' depends on itself.");
                    return;
                }
                state[p] = 1;
                foreach (var d in p.DependentParameters) Visit(d);
                state[p] = 2;
            }
            foreach (var p in Parameters) Visit(p);
        }
    }

    public static class ParametersManagerBuilder
    {
        public static ParametersManager CreateForReport(Report report, DataTreeBuilderConfig config, IReadOnlyDictionary<string, Func<CustomContextArgs, object>> customContext, bool skipValidValues = false)
        {
            return new ParametersManager(report);
        }
    }
}

namespace GrapeCity.ActiveReports.Core.Rendering
{
    using System.IO;
    public class StreamInfo
    {
        private readonly Func<Stream> _open;

        public StreamInfo(Uri uri, Func<Stream> open)
        {
            Uri = uri;
            _open = open;
        }

        public Uri Uri { get; }

        public Stream OpenStream() => _open();
    }

}
