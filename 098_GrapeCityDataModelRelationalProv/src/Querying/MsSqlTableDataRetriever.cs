/*
 * Runs a functional table as a SQL Server stored procedure. The procedure name is built from the
 * table's schema and name, and each supplied value is bound as a command parameter. The open
 * reader is returned, and the connection stays open for it.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Querying;

/// <summary>
/// Reads a SQL Server stored procedure table by calling the procedure by name, with the given
/// values bound as parameters.
/// </summary>
internal sealed class MsSqlTableDataRetriever : TableDataRetriever
{
    public MsSqlTableDataRetriever(DataSourceView dataSourceView)
        : base(dataSourceView) { }

    protected override IDataReader RetrieveFunctionalTable(FunctionalTable table, IDictionary<string, object> parameterValues)
    {
        IDbConnection conn = _dataSource.CreateConnection();
        var comm = conn.CreateCommand();
        // With no schema, the bare table name is used. With schema "dbo" and name "GetOrders", the
        // text becomes "[dbo].[GetOrders]".
        comm.CommandText = comm.CommandText = string.IsNullOrEmpty(table.DbSchemaName)
            ? table.DbTableName
            : string.Format("[{0}].[{1}]", table.DbSchemaName, table.DbTableName);
        comm.CommandType = CommandType.StoredProcedure;
        if (parameterValues != null)
        {
            foreach (var param in parameterValues)
            {
                var dataParam = comm.CreateParameter();
                dataParam.Name = param.Key;
                // A null value is sent as DBNull.Value, so the parameter carries a database null.
                dataParam.Value = param.Value ?? DBNull.Value;
                comm.Parameters.Add(dataParam);
            }
        }

        try
        {
            conn.Open();
            // The connection must stay open while the reader is read, so CloseConnection asks that
            // closing the reader also close it.
            return comm.ExecuteReader(CommandBehavior.CloseConnection);
        }
        catch
        {
            // No reader exists to own the command and connection on failure, so both are disposed
            // here before the original exception is rethrown.
            comm.Dispose();
            conn.Dispose();
            throw;
        }
    }
}
