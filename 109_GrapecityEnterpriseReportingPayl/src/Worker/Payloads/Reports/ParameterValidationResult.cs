/*
 * A validation response: label and value choices plus the selected values. The Extra form uses
 * descriptors that also carry per-item field values.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports
{
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    public class ParameterValidationResult
    {
        public List<ParameterValidValueDescriptor> ValidValues { get; set; }
        public List<object> Values { get; set; }
    }

    public class ParameterValidationResultExtra
    {
        public List<ParameterValidValueDescriptorExtra> ValidValues { get; set; }
        public List<object> Values { get; set; }
    }
}
