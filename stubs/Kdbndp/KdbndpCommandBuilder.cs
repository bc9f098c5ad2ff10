// Stand-in for the KingbaseES driver Kdbndp, which no package registry serves: identifier quoting,
// the PostgreSQL rules KingbaseES shares.
using Npgsql;

namespace Kdbndp
{
    public sealed class KdbndpCommandBuilder : System.Data.Common.DbCommandBuilder
    {
        private readonly NpgsqlCommandBuilder _builder = new NpgsqlCommandBuilder();

        public override string QuoteIdentifier(string unquotedIdentifier) => _builder.QuoteIdentifier(unquotedIdentifier);

        public override string UnquoteIdentifier(string quotedIdentifier) => _builder.UnquoteIdentifier(quotedIdentifier);

        protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, System.Data.DataRow row, System.Data.StatementType statementType, bool whereClause)
        {
        }

        protected override string GetParameterName(int parameterOrdinal) => "@p" + parameterOrdinal;

        protected override string GetParameterName(string parameterName) => "@" + parameterName;

        protected override string GetParameterPlaceholder(int parameterOrdinal) => "@p" + parameterOrdinal;

        protected override void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter)
        {
        }
    }
}
