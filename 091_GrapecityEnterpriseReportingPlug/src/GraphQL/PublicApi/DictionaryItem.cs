/*
 * GraphQL input object named DictionaryItem, with two nullable string fields, Key and Value.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using GraphQL.Utilities.Federation;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class DictionaryItem: InputObjectGraphType
{
    public DictionaryItem()
    {
        Name = nameof(DictionaryItem);

        Field<StringGraphType>("Key");
        Field<StringGraphType>("Value");
    }
}
