using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// Instance of this type contains linking functions between database object name information
    /// and DSC's logical data type.
    /// </summary>
    public interface IDataSourceCharacter
    {
        /// <summary>
        /// Returns fully qualified table/view name.
        /// </summary>
        /// <example>
        /// 'PoleDataset'
        /// '[dbo].[PoleDataset'
        /// 'PUBLIC.POLEDATASET'
        /// </example>
        public string GetFullyQualifiedSchemaAndTableName(string schema, string table);

        /// <summary>
        /// Returns fully qualified name of the element database object.
        /// </summary>
        public string GetFullyQualifiedName(string name);

        /// <summary>
        /// Returns logical data type by database data type and its supplement string.
        /// </summary>
        /// <example>
        /// Oracle:
        /// 'NUMBER(9,0)' => INT32
        /// 'NUMBER(10,0)' => INT64
        /// 'NUMBER(1,0)' => INT32
        /// 'NUMBER(*)' => INT64
        /// 'NUMBER(*,0)' => INT64
        /// 'NVARCHAR2(255)' => STRING
        /// 
        /// SQL Server:
        /// 'int' => INT32
        /// 'nvarchar' => STRING
        /// </example>
        public AttributeLogicalDataType InferLogicalDataType(Type dbDataType, string typeSupplement = default);

    }

}
