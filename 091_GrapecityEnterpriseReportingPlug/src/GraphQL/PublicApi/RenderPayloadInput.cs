/*
 * GraphQL input object for a render request: interactive action strings, multi-value parameters
 * and key/value settings.
 */
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Types;
using GraphQL.Utilities.Federation;
using Grapecity.Enterprise.ReportingPayloads.Worker.Payloads.Reports;

namespace Grapecity.Enterprise.Reporting.Plugin.GraphQL.PublicApi; 

public class RenderPayloadInput : InputObjectGraphType
{
    public RenderPayloadInput()
    {
        Name = "RenderPayloadInput";

        Field<ListGraphType<StringGraphType>>("InteractiveActions");
        // Each parameter can carry several values and a SelectAll flag, while each setting holds
        // one string.
        Field<ListGraphType<MultiValueDictionaryItemInputType>>("Parameters");
        Field<ListGraphType<DictionaryItem>>("Settings");

    }
}
