/*
 * Describes a dashboard parameter as plain settable properties: its name, prompt, type names and
 * display flags, plus nested objects for allowed values, default values, a binding and a
 * transform. Allowed and default values can each come from a literal list or from a
 * DatasetReference that names a dataset, value field, entity and aggregation type. Default values
 * can also be given as LogicValue entries, each with its own value type and optional
 * DatasetReference. The FluentValidation validator at the end checks only Name and DataType and
 * leaves every nested object unchecked.
 */
using FluentValidation;
using FluentValidation.Results;
using GrapeCity.Enterprise.Dashboards.Plugin.Utils;
using System.ComponentModel;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Models
{
    public class DashboardParameter
    {
        public string Name { get; set; }
        public string Prompt { get; set; }
        public string DataType { get; set; }
        public string OutputDataType { get; set; }
        public bool DateOnly { get; set; }
        public bool MultiValue { get; set; }
        public bool Multiline { get; set; }
        public bool Hidden { get; set; }
        public ValidValues ValidValues { get; set; }
        public DefaultValue DefaultValue { get; set; }
        public Binding Binding { get; set; }
        public Transform Transform { get; set; }
        public string ValueType { get; set; }
    }

    public class ValidValues
    {
        public DatasetReference DatasetReference { get; set; }
        /// <summary>
        /// Starts as an empty list, so code reading a newly constructed instance can iterate it
        /// without a null check unless a caller assigns null.
        /// </summary>
        public List<ParameterValue> Values { get; set; } = new List<ParameterValue>();
    }

    public class DefaultValue
    {
        public DatasetReference DatasetReference { get; set; }
        /// <summary>
        /// Both default lists start empty for the same reason, so a default may hold plain strings,
        /// logic values, or neither.
        /// </summary>
        public List<string> Values { get; set; } = new List<string>();
        public List<LogicValue> LogicValues { get; set; } = new List<LogicValue>();
    }

    public class DatasetReference
    {
        public string DatasetId { get; set; }
        public string ValueField { get; set; }
        public string EntityName { get; set; }
        public string AggType { get; set; }
    }

    public class LogicValue
    {
        public string ValueType { get; set; }
        public string Value { get; set; }
        public DatasetReference DatasetReference { get; set; }
    }

    public class ParameterValue
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }


    public class ParameterBindingValue
    {
        public string Name { get; set; }
        public string ValuePropertyName { get; set; }
        public List<string> Columns { get; set; }
        public List<string> CheckedFieldNames { get; set; }
    }

    public class Binding
    {
        public ParameterBindingValue Value { get; set; }
        public string ValueType { get; set; }
    }

    public class Transform
    {
        public string Rule { get; set; }
        public string Direction { get; set; }
        public string Unit { get; set; }
    }

    public class DashboardParameterValidator : AbstractValidator<DashboardParameter>
    {
        public DashboardParameterValidator()
        {
            // Null fails NotNull and an empty string fails MinimumLength(1), but a whitespace-only
            // name such as " " still passes.
            RuleFor(p => p.Name).NotNull().MinimumLength(1);
            RuleFor(p => p.DataType).Must((dataType) =>
            {
                // Exact, case-sensitive comparison against six names: "Integer" passes, while
                // "integer" or a null DataType returns false and fails validation.
                if (dataType == "Boolean" ||
                    dataType == "Integer" ||
                    dataType == "Float" ||
                    dataType == "String" ||
                    dataType == "DateTime" ||
                    dataType == "MultiDimension")
                {
                    return true;
                }
                return false;
            });
        }
    }
}
