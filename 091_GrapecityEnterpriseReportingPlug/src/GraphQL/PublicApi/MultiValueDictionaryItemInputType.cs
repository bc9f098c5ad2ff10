/*
 * GraphQL input object with a Key string, a list of Value strings and a SelectAll flag.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using GraphQL.Utilities.Federation;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class MultiValueDictionaryItemInputType : InputObjectGraphType
{
    public MultiValueDictionaryItemInputType()
    {
        // Clients see MultiValueDictionaryItem, not the class name, while other types refer to the
        // class.
        Name = "MultiValueDictionaryItem";

        Field<StringGraphType>("Key");
        Field<ListGraphType<StringGraphType>>("Value");
        Field<BooleanGraphType>("SelectAll");
    }
}
