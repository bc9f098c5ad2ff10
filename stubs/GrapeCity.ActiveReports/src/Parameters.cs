// Stand-in for GrapeCity.ActiveReports.Core.Rendering.ReportParameters (the maker's reporting
// engine): run-time report parameters built from the definition's ReportParameters. Values and
// valid values given as constants in the definition are taken, typed by the parameter's data type;
// valid values from a data set are that data set's rows, its query run with the parameters' values.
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
        private readonly ParametersManager _manager;

        internal Parameter(ReportParameter definition, ParametersManager manager)
        {
            _definition = definition;
            _manager = manager;
            Name = definition.Name;
            DataType = (ParameterType)(int)definition.DataType;
            AllowBlank = definition.AllowBlank;
            Nullable = definition.Nullable;
            MultiValue = definition.MultiValue;
            Prompt = definition.Prompt;
            foreach (var value in definition.DefaultValue?.Values ?? new List<ExpressionInfo>())
            {
                Values.Add(new ParameterValue { Value = Typed(value.EvalConst()) });
            }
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

        /// <summary>
        /// The data set's rows the valid values were taken from (null for constant valid values).
        /// </summary>
        internal DataSetResult ValidValuesData { get; private set; }

        public void RefreshParameterValues()
        {
            ValidValues.Clear();
            foreach (var value in _definition.ValidValues?.ParameterValues ?? new List<ParameterValueDefinition>())
            {
                var v = Typed(value.Value?.EvalConst());
                ValidValues.Add(new ParameterValue { Value = v, Label = Convert.ToString(value.Label?.EvalConst() ?? v, CultureInfo.InvariantCulture) });
            }
            var reference = _definition.ValidValues?.DataSetReference;
            ValidValuesData = string.IsNullOrEmpty(reference?.DataSetName) ? null : _manager.RunDataSet(reference.DataSetName);
            if (ValidValuesData != null)
            {
                var value = ValidValuesData.Column(reference.ValueField);
                var label = string.IsNullOrEmpty(reference.LabelField) ? value : ValidValuesData.Column(reference.LabelField);
                foreach (var row in ValidValuesData.Rows)
                {
                    ValidValues.Add(new ParameterValue { Value = row[value], Label = Convert.ToString(row[label], CultureInfo.InvariantCulture) });
                }
            }
        }

        /// <summary>
        /// A constant as a value of the parameter's data type (left as it is when it is not one).
        /// </summary>
        private object Typed(object value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            switch (DataType)
            {
                case ParameterType.DateTime when DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date): return date;
                case ParameterType.Integer when long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer): return integer;
                case ParameterType.Float when double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number): return number;
                case ParameterType.Boolean when bool.TryParse(text, out var boolean): return boolean;
                default: return value;
            }
        }

        internal IEnumerable<string> ReferencedParameters(IEnumerable<DataSet> dataSets)
        {
            var reference = _definition.ValidValues?.DataSetReference?.DataSetName;
            var text = _definition.Element.ToString() + string.Concat(dataSets.Where(d => string.Equals(d.Name, reference, StringComparison.OrdinalIgnoreCase)).Select(d => d.Element));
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
        private readonly Report _report;
        private readonly DataTreeBuilderConfig _config;

        internal ParametersManager(Report report, DataTreeBuilderConfig config, bool skipValidValues = false)
        {
            _report = report;
            _config = config;
            foreach (var definition in report.ReportParameters)
            {
                Parameters.Add(new Parameter(definition, this));
            }
            // A parameter whose definition or valid-values data set refers to Parameters!X is a dependent of X.
            foreach (var parameter in Parameters)
            {
                foreach (var name in parameter.ReferencedParameters(report.DataSets).Where(n => n != parameter.Name))
                {
                    Parameters.FirstOrDefault(p => p.Name == name)?.DependentParameters.Add(parameter);
                }
            }
            CheckCycles();
            if (!skipValidValues)
            {
                // A parameter that depends on one with no value yet (no default) takes its valid values
                // once the request's values are applied.
                Parameters.Where(p => !Parameters.Any(q => q.State != 0 && q.DependentParameters.Contains(p))).ToList().ForEach(p => p.RefreshParameterValues());
            }
        }

        public ParameterCollection Parameters { get; } = new ParameterCollection();

        /// <summary>
        /// The fields (=Fields!Name.Value) of each row the parameter's valid values were taken from,
        /// one row per valid value (no fields for constant valid values).
        /// </summary>
        public IEnumerable<object[]> GetData(Parameter parameter, ExpressionInfo[] fields)
        {
            var data = parameter.ValidValuesData;
            if (data == null)
            {
                return parameter.ValidValues.Select(_ => new object[fields.Length]);
            }
            var columns = fields.Select(f => data.Column(Regex.Match(f.Expression, @"Fields!(\w+)").Groups[1].Value)).ToArray();
            return data.Rows.Select(row => columns.Select(c => row[c]).ToArray());
        }

        /// <summary>
        /// The rows of the report's data set, its query run with the parameters' current values.
        /// </summary>
        internal DataSetResult RunDataSet(string name)
        {
            var dataSet = _report.DataSets.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new DataBuilderException(DataBuilderException.ErrorCodes.NoDataSet, $"Data set '{name}' is not defined.");
            var values = Parameters.Select(p => new GrapeCity.ActiveReports.Core.Rendering.Data.DataParameter(p.Name, p.CurrentValue)).ToArray();
            return GrapeCity.ActiveReports.Core.Rendering.Data.DataTreeBuilder.RunDataSet(_report, dataSet, _config, values, System.Threading.CancellationToken.None);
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
            return new ParametersManager(report, config, skipValidValues);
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
