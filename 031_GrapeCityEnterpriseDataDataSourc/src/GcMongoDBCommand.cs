/*
 * Runs commands against MongoDB by wrapping an inner MongoDB command and connection. Text
 * containing the marker "native:" takes a separate path: the marker is removed, parameter names
 * are replaced in the text by escaped literal values, and the result is parsed as a BSON document.
 * MongoDBSqlExecutor then runs that document, and its output becomes a table and then a
 * DbDataReader. Any other text has its array parameters converted by the base class and runs
 * through the inner command's ExecuteReader. Both paths end in ConvertDbDataReader, so callers get
 * the same kind of reader either way.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB
{
    public class GcMongoDBCommand : GrapeCity.Data.DataSource.Common.Abstraction.Wrappers.DbCommandWrap<
        Internal.MongoDBConnectionImpl,
        Internal.MongoDBCommandImpl,
        GCDbParameter>
    {
        #region Constructors
        public GcMongoDBCommand() : base()
        {
        }

        internal GcMongoDBCommand(GcMongoDBConnection connection) : base(connection)
        {
        }

        
        #endregion

        /// <summary>
        /// Tells the base wrapper that array-valued parameters need rewriting; ExecuteDbDataReader
        /// asks for it through ConvertArrayParameter on the non-native path only.
        /// </summary>
        protected override bool NeedArrayParameterConversion => true;

        protected override ProviderInfoBase ProviderInfo => new MongoDBProviderInfo();


        protected override Internal.MongoDBCommandImpl CreateInnerCommand(Internal.MongoDBConnectionImpl connection)
        {
            return (Internal.MongoDBCommandImpl)connection.CreateCommand();
        }

        /// <summary>
        /// Parameters pass through unchanged, because the inner command uses the same GCDbParameter
        /// type.
        /// </summary>
        protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            return genericParameter;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Logger?.Debug("Invoking ExecuteDbDataReader method...");
            string rawSqlText = this.UnderlyingCommand.CommandText;

            // A case-insensitive search for the marker anywhere in the text chooses the native
            // path.
            bool isNativeQueryCommand = rawSqlText.ToLower().Contains("native:".ToLower());
            DbDataReader reader = null;

            if (isNativeQueryCommand)
            {
                var commandText = rawSqlText.Replace("native:", string.Empty);
                // Values are substituted as plain text before parsing, so the text after
                // substitution must still be valid JSON.
                string queryString = BuildNativeQueryString(commandText, this.Parameters?.Cast<GCDbParameter>());
                var executor = new MongoDBSqlExecutor(((GcMongoDBConnection)this.Connection).UnderlyingConnection, this.Parameters?.Cast<GCDbParameter>());
                Logger?.Debug($"native query '{commandText}' executed.");

                // The executor receives the parsed document, not the text, so text that is
                // malformed after substitution fails here in the BSON deserializer.
                var bsonDoc = global::MongoDB.Bson.Serialization.BsonSerializer.Deserialize<global::MongoDB.Bson.BsonDocument>(queryString);
                reader = executor.ExecuteQueryBsonCommand(bsonDoc).ToTableContext().ToDbDataReader();
            }
            else
            {
                // Only the SQL path expands arrays in the base class; the native path writes
                // arrays out itself in BuildNativeQueryString.
                base.ConvertArrayParameter();
                Logger?.Debug($"Sql '{this.UnderlyingCommand.CommandText}' executed.");
                reader = this.UnderlyingCommand.ExecuteReader();
            }
            return ConvertDbDataReader(reader);
        }

        private string BuildNativeQueryString(string nativeQueryCommand, IEnumerable<GCDbParameter> parameters)
        {
            var command = nativeQueryCommand;
            foreach (var parameter in parameters.OrderByDescending(p => p.ParameterName?.Length ?? 0))
            {
                var parameterValue = string.Empty;

                if(parameter.Value == DBNull.Value)
                {
                    parameterValue = "null";
                }
                else if (parameter.Value is Array)
                {
                    // Each element is converted and escaped on its own, then joined with commas
                    // inside brackets without quotes; e.g. {1, 2.5} becomes [1,2.5] whatever the
                    // current culture.
                    var values = string.Join(",", ((Array)parameter.Value).Cast<object>().Select(v => EscapeJsonText(v is decimal || v is double || v is float
                        ? Convert.ToString(v, CultureInfo.InvariantCulture) : Convert.ToString(v))));
                    parameterValue = $"[{values}]";
                }
                else
                {
                    // Numbers use the invariant decimal separator, so each stays one JSON value.
                    parameterValue = EscapeJsonText(parameter.Value is decimal || parameter.Value is double || parameter.Value is float
                        ? Convert.ToString(parameter.Value, CultureInfo.InvariantCulture) : parameter.Value.ToString());
                }

                // Replacement is plain text, longest name first, so a name that is a prefix of
                // another (for example "@p1" and "@p10") does not rewrite part of the longer one.
                command = command.Replace(parameter.ParameterName, parameterValue);
            }
            return command;
        }

        private static string EscapeJsonText(string text)
        {
            var builder = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                switch (c)
                {
                    case '\\': builder.Append("\\\\"); break;
                    case '"': builder.Append("\\\""); break;
                    case '\'': builder.Append("\\'"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }
    }
}
