/*
 * Column descriptors for the SQL executor: a name plus an optional owner table, extended by
 * ColumnInfo with a CLR data type and by GroupTableColumn with a flag marking group keys.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using System;


namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    public class ColumnInfo: ColumnIdentity
    {
        public Type DataType { get; set; }
    }

    public class ColumnIdentity
    {
        public string ColumnName { get; set; }


        /// <summary>
        /// 列所属的表名，如果不知道则置空
        /// </summary>
        public string OwnerTableIdentifier { get; set; }
    }

    public class GroupTableColumn : ColumnInfo
    {
      
        public bool IsGroupKey { get; set; }
    }
}
