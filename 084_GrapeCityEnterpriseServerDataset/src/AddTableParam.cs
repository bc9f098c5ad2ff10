/*
 * Bundles a table name, its column definitions and an expiration time; the constructor assigns its
 * three arguments to the properties unchanged.
 */
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class AddTableParam
    {
        public string TableName { get; set; }
        public List<Column> Columns { get; set; }

        public Int64 ExpirationTime { get; set; }

        public AddTableParam(string tableName, List<Column> columns, Int64 ExpirationTime )
        {
            this.TableName = tableName;
            this.Columns = columns;
            this.ExpirationTime = ExpirationTime;
        }
    }
}
