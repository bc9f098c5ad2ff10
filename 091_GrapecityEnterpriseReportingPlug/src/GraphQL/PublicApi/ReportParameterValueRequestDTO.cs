/*
 * Holds a parameter value request: a list of request strings and the supplied multi-value items.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi;

public class ReportParameterValueRequestDTO
{
    public List<string> Request { get; set; }
    public List<MultiValueDictionaryItemDTO> Values { get; set; }
}
