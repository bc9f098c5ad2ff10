/*
 * Picks a null-value converter handler by provider name. Only "MonetDB" is recognized; any other
 * name, including null, throws.
 */
using System;

namespace Grapecity.Enterprise.Server.Dataset.COT;

static class ConverterHandlerFactory
{
    public static IConverterHandler CreateNullValueHandler(string providerName)
    {
        switch (providerName?.ToString())
        {
            case "MonetDB":
                return new MonetDBConverterHandler();
            default:
                throw new Exception();
        }
    }

}
