/*
 * Request to preview a custom table over a connection, from either a SQL command or a stored
 * procedure, capped by a row limit. Parameters come in three forms: a name-to-string map, typed
 * dataset parameter values and data source parameters. QueryType records which kind the table is.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Dataset.Model;
using QueryType = GrapeCity.Enterprise.Data.Abstraction.QueryType;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class PreivewCustomTableViewModel
    {
        public string TableName { get; set; }

        public string ConnectId { get; set; }

        public QueryType QueryType { get; set; }

        // normal sql
        public string SqlCommand { get; set; }

        public int RowLimit { get; set; }

        public Dictionary<string, string> Parameters { get; set; }

        //Stored Proceddure
        public List<DatasetParameterValue> ParameterValues { get; set; }

        public DataSourceParameter[] DataSourceParameters { get; set; }

        public string ProcedureSchema { get; set; }

        public string ProcedureName { get; set; }

        public List<CustomTableProcedureParameterViewModel> ProcedureParameters { get; set; }
    }
}
