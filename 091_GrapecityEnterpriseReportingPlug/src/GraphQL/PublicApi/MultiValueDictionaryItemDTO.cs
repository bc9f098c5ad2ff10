/*
 * Holds one key with a list of string values and a select-all flag.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi;

public class MultiValueDictionaryItemDTO
{
    public string Key { get; set; }
    public List<string> Value { get; set; }
    public bool SelectAll { get; set; }
}
