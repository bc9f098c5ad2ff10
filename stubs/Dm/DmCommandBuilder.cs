// Stand-in for the DM (Dameng) database driver, which no package registry serves: identifier quoting
// with double quotes, doubling a quote inside a name.
using System.Data;
using System.Data.Common;

namespace Dm
{
    public sealed class DmCommandBuilder : DbCommandBuilder
    {
        public override string QuoteIdentifier(string unquotedIdentifier) => "\"" + unquotedIdentifier?.Replace("\"", "\"\"") + "\"";

        public override string UnquoteIdentifier(string quotedIdentifier) => quotedIdentifier?.Trim('"').Replace("\"\"", "\"");

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal) => ":p" + parameterOrdinal;

        protected override string GetParameterName(string parameterName) => ":" + parameterName;

        protected override string GetParameterPlaceholder(int parameterOrdinal) => ":p" + parameterOrdinal;

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
        }
    }
}
