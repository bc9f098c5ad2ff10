/*
 * Summary of a dataset's identity and flags, plus a definition shape pairing the dataset's query
 * parameters with its fields.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
    public class DatasetInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool Indexed { get; set; }

        public bool IsMultiTenant { get; set; }

        public bool SupportIncrementalUpdate { get; set; }
    }

    public class DatasetDefinition
    {
        /// <summary>
        /// The List type is fully qualified because this file has no using directives.
        /// </summary>
        public System.Collections.Generic.List<QueryParameterViewModel> Parameters { get; set; }
        public System.Collections.Generic.List<FieldViewModel> Fields { get; set; }
    }
}
