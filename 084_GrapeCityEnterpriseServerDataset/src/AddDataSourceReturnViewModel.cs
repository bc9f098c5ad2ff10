/*
 * Result shapes for adding, updating and connection-testing a data source, each pairing a payload
 * with an error list. The error lists are get-only and created with the object, so they are never
 * null and callers append to them rather than replacing them.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class AddDataSourceReturnViewModel
    {
        /// <summary>
        /// The three tuple elements carry no names here, so they are read as Item1, Item2 and
        /// Item3.
        /// </summary>
        public (string, string, string) Data { get; set; }

        public List<ExecuteError> Errors { get; } = new List<ExecuteError>();
    }

    public class UpdateDataSourceReturnViewModel
    {
        // string datasourceId, string datasourceName, DataSourceDocument 
        public (string, string, DataSourceDocument) Data { get; set; }

        public List<ExecuteError> Errors { get; } = new List<ExecuteError>();
    }

    public class TestConnectionViewModel
    {
        public string ConnectionString { get; set; }

        public string Provider { get; set; }
    }

    public class TestConnectionReturnViewModel
    {
        //This return value is opaque and currently no information is used.
        public string Data { get; set; }

        public List<ExecuteError> Errors { get; } = new List<ExecuteError>();
    }

    public class ExecuteError
    {
        public int Code { get; set; } = 0;

        public string GcErrorCode { get; set; }

        public string Message { get; set; }

        public IDictionary<string, object> Context { get; set; }
    }
}
