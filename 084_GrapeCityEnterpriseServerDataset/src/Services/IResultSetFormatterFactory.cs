/*
 * Returns the formatter for a ResultFormat, either Arrow or Json.
 */
using Grapecity.Enterprise.Server.Dataset.Model;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    internal interface IResultSetFormatterFactory
    {
        IResultSetFormatter GetFormatter(ResultFormat format);
    }
}
