/*
 * Plain key and value string pair, shaped like the DictionaryItem input type.
 */
namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi;

public class DictionaryItemDTO
{
    public string Key { get; set; }
    public string Value { get; set; }
}
