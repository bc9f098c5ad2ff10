/*
 * Holds a parameter definition together with the names of the tables that reference it.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Provider
{
    using System;

    sealed public class DataSourceParameterView
    {
        public DataSourceParameterDefinition Definition { get; set; }
        public String[] ReferencingTables { get; set; }
    }
}
