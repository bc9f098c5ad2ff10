/*
 * Describes report parameters. Each ParameterPayload holds its type and flags, and its valid and
 * default values come either from a fixed list or from a dataset reference that names the dataset
 * and its label and value fields. The WhenWritingNull attributes omit whichever source is null, so
 * JSON carries only the source that is set. ParameterValidValueDescriptorExtra adds per-item field
 * values to a label and value pair.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports
{
    using Grapecity.Enterprise.ReportingPayloads.Common.Payloads;
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    public class ParameterPayload
    {
        public string Name { get; set; }
        public string Prompt { get; set; }

        public string DataType { get; set; }
        /// <summary>
        /// Typed as object, so any JSON value type can be carried. When read back with
        /// System.Text.Json it arrives as a JsonElement, not as a CLR primitive.
        /// </summary>
        public object SelectAllValue { get; set; }
        public bool AllowBlank { get; set; }
        public bool Nullable { get; set; }
        public bool MultiValue { get; set; }
        public bool Multiline { get; set; }
        public bool Hidden { get; set; }
        public string UsedInQuery { get; set; }
        /// <summary>
        /// Names of other parameters, as strings. Null and empty are both possible, since nothing
        /// here sets a default.
        /// </summary>
        public string[] DependsOn { get; set; }
        public bool DateOnly { get; set; }
        public ParameterValidValueCollection ValidValues { get; set; }
        public ParameterDefaultValueCollection DefaultValue { get; set; }
    }

    public class ParameterValidValueCollection
    {
        /// <summary>
        /// Left out of JSON when null, and the same holds for Values. If both are null, the
        /// collection serializes as {}.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ParameterValidValueDatasetReference DataSet { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IEnumerable<ParameterValidValueDescriptor> Values { get; set; }
    }

    public class ParameterValidValueDescriptor
    {
        public string Label { get; set; }
        /// <summary>
        /// Like SelectAllValue, a deserialized Value is a JsonElement, so readers must convert it
        /// before comparing it with typed values.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// The parameterless constructor lets deserializers create the object and then set its
        /// properties. The two-argument one is for code.
        /// </summary>
        public ParameterValidValueDescriptor() { }

        public ParameterValidValueDescriptor(string label, object value)
        {
            this.Label = label;
            this.Value = value;
        }
    }

    public class ParameterValidValueDescriptorExtra : ParameterValidValueDescriptor
    {
        public object[] Fields { get; set; }

        /// <summary>
        /// This is the only constructor, so System.Text.Json binds label, value and fields to the
        /// matching properties when reading.
        /// </summary>
        public ParameterValidValueDescriptorExtra(string label, object value, object[] fields)
            : base(label, value)
        {
            this.Fields = fields;
        }
    }

    public class ParameterDefaultValueCollection
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ParameterValidValueDatasetReference DataSet { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public IEnumerable<object> Values { get; set; }
    }

    public class ParameterValidValueDatasetReference
    {
        public string DataSetName { get; set; }
        public string LabelField { get; set; }
        public string ValueField { get; set; }

        public ParameterValidValueDatasetReference() { }

        /// <summary>
        /// The arguments are stored as given. Nothing here checks that the named dataset or fields
        /// exist.
        /// </summary>
        public ParameterValidValueDatasetReference(string dataSetName, string labelField, string valueField)
        {
            this.DataSetName = dataSetName;
            this.LabelField = labelField;
            this.ValueField = valueField;
        }
    }
}
