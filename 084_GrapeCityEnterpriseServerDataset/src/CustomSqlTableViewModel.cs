/*
 * Describes custom SQL tables defined against a data source, either as a plain SQL command or as a
 * stored procedure with parameters. The command field and the procedure fields sit side by side,
 * with QueryType recording which kind the table is. A schema wrapper groups several such tables
 * with the query parameters they share.
 */
using System.Collections.Generic;
using System.Dynamic;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Server.Dataset.Model;
using QueryType = GrapeCity.Enterprise.Data.Abstraction.QueryType;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class CustomSqlTableViewModel
    {
        public string Datasource { get; set; }

        // 对应 CustomTableDefinition.Name
        public string Name { get; set; }

        public QueryType QueryType { get; set; }

        // normal sql
        public string SqlCommand { get; set; }

        //Stored Proceddure
        public string ProcedureSchema { get; set; }

        public string ProcedureName { get; set; }

        /// <summary>
        /// Every procedure parameter attribute is a string, including position and default value,
        /// so typed handling happens wherever these are read.
        /// </summary>
        public List<CustomTableProcedureParameterViewModel> ProcedureParameters { get; set; }
    }

    public class CustomSqlTablesSchemaViewModel
    {
        public List<CustomSqlTableViewModel> Tables { get; set; }

        /// <summary>
        /// Parameters belong to the whole group of tables rather than to any one table.
        /// </summary>
        public List<QueryParameterViewModel> Parameters { get; set; }
    }

    public class CustomTableProcedureParameterViewModel
    {
        public string ParameterName { get; set; }

        public string ParameterType { get; set; }

        public string ParameterMode { get; set; }

        public string ParameterPosition { get; set; }

        public string ParameterDefaultValue { get; set; }

        public string ParameterValueType { get; set; }

        public bool IsOutResultSet { get; set; }
    }
}
