/*
 * GraphQL input object with a Request string list and a Values list of multi-value items, shaped
 * like ReportParameterValueRequestDTO.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using GraphQL.Utilities.Federation;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class ReportParameterValueRequestInputType : InputObjectGraphType
{
    public ReportParameterValueRequestInputType()
    {
        Name = "ReportParameterValueRequest";

        Field<ListGraphType<StringGraphType>>("Request");
        Field<ListGraphType<MultiValueDictionaryItemInputType>>("Values");
    }
}
