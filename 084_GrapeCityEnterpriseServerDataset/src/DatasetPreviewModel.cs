/*
 * Preview result holding column definitions, untyped rows and the parameters used, plus a wrapper
 * for user-supplied parameter values.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DatasetPreviewModel
    {
        public List<ColDefinition> Columns { get; set; }

        public List<IEnumerable<object>> Rows { get; set; }

        public List<QueryParameterViewModel> Parameters { get; set; }
    }

    public class UserInputParameters
    {
        public List<DatasetParameterValue> Parameters { get; set; }
    }
}
