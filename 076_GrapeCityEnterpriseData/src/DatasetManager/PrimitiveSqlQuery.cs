/*
 * Runs raw SQL text or a stored procedure on a DbConnection and wraps the resulting reader as a
 * TableContext. It also returns a ResourceCleanUp that closes the readers, which are still open
 * when the method returns. The full overload builds the command, turning caller parameters,
 * procedure parameter definitions and data-source parameters into GCDbParameter objects. It then
 * reads either the first result-set output cursor or the command's own reader. The row-limited
 * overload asks the provider for preview SQL variants and tries each one through the full
 * overload. If none succeeds, it runs the unmodified SQL and applies the limit to the result.
 */
using System.Data;
using System.Data.Common;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager;

internal class PrimitiveSqlQuery
{
    private readonly ILogger<PrimitiveSqlQuery> _logger;
    private readonly ILoggerFactory _loggerFactory;

    public PrimitiveSqlQuery(ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
        // A null factory leaves the logger null instead of throwing.
        _logger = loggerFactory?.CreateLogger<PrimitiveSqlQuery>();
    }

    public (TableContext, ResourceCleanUp) Execute(
        DbConnection connection,
        ProviderInfoBase providerInfo,
        string tableName,
        string primitiveSql,
        QueryType queryType,
        List<(string ParameterName, object ParameterValue,Type ParameterType,string ParameterDataType)> parameters,
        Dictionary<string, string> datasourceParameters,
        Dictionary<string, (string schema,string procedure, List<CustomTableProcedureParameter>)> procedureParametersDic)
    {
        // Opens the connection only when it is not already open, so an open connection supplied by
        // the caller is reused as is.
        if (connection.State != ConnectionState.Open)
        {
            connection.Open();
        }

        // Holds OUT cursor parameters flagged IsOutResultSet; only the first one is later read as
        // the result table.
        var cursorReaders = new List<GCDbParameter>();
        var command = connection.CreateCommand();
        command.CommandType = queryType.ToDBCommandType();
        SourceTable sTable;
        ResourceCleanUp resourceCleanUp;
        switch (queryType)
        {
            case QueryType.Text:
                command.CommandText = primitiveSql;
                if (parameters != null && parameters.Any())
                {
                    // Distinct compares whole tuples, so an entry is dropped only when its name,
                    // value, type and data type all repeat.
                    foreach (var parameter in parameters.Distinct())
                    {
                        var gcDbParameter = (GCDbParameter)command.CreateParameter();
                        // A string value for a "Guid" data type is wrapped in braces before
                        // parsing, so "…-…" is handed to the Guid constructor as "{…-…}".
                        if (parameter.ParameterDataType == "Guid" && parameter.ParameterValue is string)
                        {
                            gcDbParameter.Value = new Guid("{"+parameter.ParameterValue?.ToString()+"}");
                        }
                        else
                        {
                            gcDbParameter.Value = parameter.ParameterValue;
                        }

                        // Strips leading '@' characters, e.g. "@id" becomes "id" and "@@id"
                        // becomes "id".
                        gcDbParameter.ParameterName = parameter.ParameterName.TrimStart('@');
                        // Matches "date" case-insensitively, so "Date" or "DATE" also mark the
                        // parameter as a date.
                        gcDbParameter.IsDate =
                            StringComparer.InvariantCultureIgnoreCase.Equals("date", parameter.ParameterDataType);
                        command.Parameters.Add(gcDbParameter);
                    }
                }

                break;
            case QueryType.StoredProcedure:
                // The command text is the provider-quoted name built from the schema and procedure
                // stored under tableName.
                command.CommandText =
                    providerInfo.FuncQuoteTableName.Invoke(procedureParametersDic[tableName].Item1,procedureParametersDic[tableName].Item2, null);

                if (procedureParametersDic != null &&
                    procedureParametersDic.Keys.Contains(tableName))
                {
                    foreach (var gcDbParameterDef in procedureParametersDic[tableName].Item3.Distinct())
                    {
                        var gcDbParameter = (GCDbParameter)command.CreateParameter();
                        gcDbParameter.ParameterName = gcDbParameterDef.ParameterName;
                        // Cursor parameters get a direction and the cursor flag only in OUT mode;
                        // in other modes they are added with just their name.
                        if (gcDbParameterDef.ParameterType == "CursorParameter")
                        {
                            if (gcDbParameterDef.ParameterMode == "OUT")
                            {
                                gcDbParameter.IsCursor = true;
                                gcDbParameter.Direction = ParameterDirection.Output;
                                if (gcDbParameterDef.IsOutResultSet)
                                    cursorReaders.Add(gcDbParameter);
                            }
                        }
                        else
                        {
                            if (gcDbParameterDef.ParameterMode == "IN")
                            {
                                // For a Constant parameter the default value is sent as is;
                                // otherwise the default value names a caller parameter whose value
                                // is looked up.
                                if (gcDbParameterDef.ParameterValueType == "Constant")
                                    gcDbParameter.Value = gcDbParameterDef.ParameterDefaultValue;
                                else
                                {
                                    // With no matching caller parameter, FirstOrDefault yields the
                                    // default tuple, so Value is null and IsDate is false.
                                    var (_, ParameterValue, ParameterType, ParameterDataType) = parameters.Where(parameter=>parameter.ParameterName == gcDbParameterDef.ParameterDefaultValue).FirstOrDefault();
                                    gcDbParameter.Value = ParameterValue;
                                    gcDbParameter.IsDate =
                                        StringComparer.InvariantCultureIgnoreCase.Equals("date", ParameterDataType);
                                }
                            }
                            else if (gcDbParameterDef.ParameterMode == "OUT" ||
                                     gcDbParameterDef.ParameterMode == "INOUT")
                            {
                                gcDbParameter.Direction = ParameterDirection.Output;
                                gcDbParameter.Value = gcDbParameterDef.ParameterDefaultValue;
                            }
                        }

                        command.Parameters.Add(gcDbParameter);
                    }
                }

                break;
        }

        // Data-source parameters are added only when the provider reports that this connection
        // string uses them; each is sent as a string value flagged IsDataSourceParameter.
        if (datasourceParameters != null && datasourceParameters.Any()
                                         && providerInfo.FuncHasDataSourceParameters(connection.ConnectionString))
        {
            foreach (var (key, value) in datasourceParameters)
            {
                var parameter = command.CreateParameter() as GCDbParameter;
                parameter.ParameterName = key;
                parameter.Value = value;
                parameter.IsDataSourceParameter = true;
                command.Parameters.Add(parameter);
            }
        }

        sTable = new SourceTable(false);
        resourceCleanUp = new ResourceCleanUp();
        if (cursorReaders.Count > 0)
        {
            var gcDbParameter = cursorReaders.FirstOrDefault();
            // Executing the command runs the procedure, which fills the output cursor before it is
            // read through the parameter.
            var reader = command.ExecuteReader();
            var cursorReader = gcDbParameter.Read();

            sTable = SourceTable.InitiateFromReader(cursorReader, null, null);
            // Both the command reader and the cursor reader stay open until the caller releases
            // the cleanup.
            resourceCleanUp.Add(() =>
            {
                if (reader != null && !reader.IsClosed) reader.Close();
                if (cursorReader != null && !cursorReader.IsClosed) cursorReader.Close();
            });
        }
        else
        {
            var reader = command.ExecuteReader();
            sTable = SourceTable.InitiateFromReader(reader, null, null);
            resourceCleanUp.Add(() =>
            {
                if (!reader.IsClosed) reader.Close();
            });
        }

        return (sTable.ToTableContext(), resourceCleanUp);
    }

    /// <summary>
    /// Tries the provider's row-limited forms of the SQL first, then falls back to running the full
    /// query and limiting the result.
    /// </summary>
    public (TableContext, ResourceCleanUp) Execute(DbConnection connection, ProviderInfoBase providerInfo,
        string tableName,
        string primitiveSql,
        QueryType queryType,
        List<(string ParameterName, object ParameterValue, Type ParameterType, string ParameterDataType)> parameters,
        Dictionary<string, string> datasourceParameters,
        Dictionary<string, (string schema,string procedure, List<CustomTableProcedureParameter>)> procedureParametersDic, 
        int rowLimit)
    {
        if (connection.State != ConnectionState.Open)
        {
            connection.Open();
        }

        TableContext sourceTable = null;
        ResourceCleanUp cleanUp = null;
        var tryPrimitiveSql = providerInfo.FuncGetPreviewSql(primitiveSql, rowLimit);
        // Candidates are tried in order and the first one that executes wins; a failed one is
        // printed to the console and skipped, so sourceTable stays null.
        foreach (var sql in tryPrimitiveSql)
        {
            try
            {
                (sourceTable, cleanUp) = Execute(connection, providerInfo, tableName, sql, queryType, parameters,
                    datasourceParameters, procedureParametersDic);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                continue;
            }

            break;
        }

        // Reached when the provider gave no candidates or every candidate failed.
        if (sourceTable == null)
        {
            try
            {
                (sourceTable, cleanUp) = Execute(connection, providerInfo, tableName, primitiveSql, queryType,
                    parameters, datasourceParameters,
                    procedureParametersDic);
                // The limit is applied to the returned table instead of inside the SQL.
                sourceTable = sourceTable.Limit(0, rowLimit, new GlobalExecuteContext());
            }
            catch (Exception e)
            {
                // Errors while closing the connection are swallowed so the original exception is
                // the one rethrown.
                try
                {
                    if (connection.State != ConnectionState.Closed)
                        connection.Close();
                }
                catch
                {
                }

                throw e;
            }
        }

        return (sourceTable, cleanUp);
    }
}
