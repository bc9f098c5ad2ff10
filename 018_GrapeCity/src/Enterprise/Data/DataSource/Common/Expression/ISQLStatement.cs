/*
 * Exposes which kind of SQL statement a parsed result represents.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public interface ISQLStatement
    {
        StatementType Type { get; }
    }
}
