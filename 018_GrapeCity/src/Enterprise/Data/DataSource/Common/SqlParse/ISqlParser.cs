/*
 * Turns SQL text into a statement object that reports its type.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlParse
{
    public interface ISqlParser
    {
        ISQLStatement Parse(string sql);
    }
}
