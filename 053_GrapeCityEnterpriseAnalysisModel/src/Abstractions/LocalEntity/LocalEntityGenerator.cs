/*
 * Builds the SQL text that loads local entities into database tables and reads them back.
 * PretreatmentSql emits, for each entity, a CREATE TABLE followed by an INSERT of the matching
 * data packet's rows, and QueryTextSql emits a SELECT over the same table, so both depend on
 * GetTemporaryTableName giving one name per entity Id. Subclasses adapt the dialect through the
 * protected keyword, prefix, pretreat flag, identifier quoting and the CLR-to-SQL type map filled
 * during construction.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
    /// <summary>
    /// 数据库本地实体实体构造基类
    /// </summary>
    public abstract class LocalEntityGenerator :
        ILocalEntityGeneratorQuery,
        ILocalEntityGeneratorView
    {
        /// <summary>
        /// Turns cell values into SQL literals; GetDatabaseStyle keeps only the first string it
        /// returns.
        /// </summary>
        private readonly LiteralFormatter _formatter;
        /// <summary>
        /// Composite format with one {0} slot for an identifier; IdentifiersFormat treats the text
        /// after {0} as the closing delimiter.
        /// </summary>
        private readonly string _delimitedIdentifierFormat;

        /// <summary>
        /// CLRType与数据库类型映射关系
        /// </summary>
        protected IDictionary<string, string> _typeMapping;

        /// <summary>
        /// GenerateTypeMapping is virtual and called here, so an override runs before the derived
        /// class's constructor body and can rely only on _typeMapping, which is created just before
        /// the call.
        /// </summary>
        public LocalEntityGenerator(
            LiteralFormatter literalFormatter,
            string DelimitedIdentifierFormat
        )
        {
            _formatter = literalFormatter;
            _delimitedIdentifierFormat = DelimitedIdentifierFormat;
            _typeMapping = new Dictionary<string, string>(); ;
            GenerateTypeMapping();
        }

        /// <summary>
        /// 数据库本地实体表名前缀
        /// </summary>
        /// <value></value>
        protected virtual string TEMPORARY_KEYWORD { get => string.Empty; }

        /// <summary>
        /// Prepended to the entity Id before quoting; with prefix "#" and format "[{0}]", Id "E1"
        /// becomes "[#E1]".
        /// </summary>
        protected virtual string TEMPORARY_PREFIXED { get => string.Empty; }

        /// <summary>
        /// When false, both PretreatmentSql overloads return an empty string, while QueryTextSql
        /// still selects from the table name.
        /// </summary>
        protected virtual bool IsNeedPretreat { get => true; }

        /// <summary>
        /// Returns the concatenated script for all entities, or an empty string when pretreatment
        /// is off or the entity list is null or empty.
        /// </summary>
        public string PretreatmentSql(IReadOnlyList<ILocalEntity> entities, IReadOnlyList<ILocalDataPacket> dataPackets)
        {
            if (!IsNeedPretreat) return string.Empty;
            if (entities == null || entities.Count == 0) return string.Empty;
            var sb = new StringBuilder();
            foreach (var entity in entities)
            {
                var createTableSql = CreateTemporaryTable(entity);
                sb.Append(createTableSql);
                // A packet is chosen by its Id matching the entity's Binding, first match winning;
                // CreateInsertStatement also requires the packet's EntityId to equal the entity
                // Id, otherwise no INSERT is emitted.
                var dataPacket = dataPackets.FirstOrDefault(l => l.Id == entity.Binding);
                sb.Append(CreateInsertStatement(entity, dataPacket));
            }
            return sb.ToString();
        }

        public string QueryTextSql(ILocalEntity entity, ILocalDataPacket dataPacket)
        {
            if (entity == null) return string.Empty;
            return CreateQueryText(entity, dataPacket);
        }

        /// <summary>
        /// Preview path: only the CREATE TABLE is produced, with no rows.
        /// </summary>
        public string PretreatmentSql(ILocalEntity entity)
        {
            if (!IsNeedPretreat) return string.Empty;
            return CreateTemporaryTable(entity);
        }

        /// <summary>
        /// Passes a null packet; the base CreateQueryText never reads it.
        /// </summary>
        public string QueryTextSql(ILocalEntity entity)
        {
            return CreateQueryText(entity, null);
        }

        /// <summary>
        /// 原始标识符转换为数据库风格标识符
        /// </summary>
        /// <param name="value">原始标识符</param>
        /// <returns></returns>
        protected string IdentifiersFormat(string value)
        {
            // Escapes the closing delimiter by doubling it: with format "[{0}]" the closing text
            // is "]" and "a]b" becomes "[a]]b]". If the format has no {0}, nothing is escaped and
            // the format text comes back unchanged.
            var index = _delimitedIdentifierFormat.IndexOf("{0}", StringComparison.Ordinal);
            var closing = index < 0 ? string.Empty : _delimitedIdentifierFormat.Substring(index + 3);
            if (!string.IsNullOrEmpty(closing) && value != null)
                value = value.Replace(closing, closing + closing);
            return string.Format(_delimitedIdentifierFormat, value);
        }

        /// <summary>
        /// 构建CLRType与数据库类型映射关系
        /// </summary>
        protected virtual void GenerateTypeMapping()
        {
            // Only these four CLR types are mapped by default; subclasses override this to add or
            // change entries, and Add throws on a duplicate key.
            _typeMapping.Add("System.String", "NVARCHAR(100)");
            _typeMapping.Add("System.DateTime", "DATETIME");
            _typeMapping.Add("System.Double", "FLOAT");
            _typeMapping.Add("System.Int16", "SMALLINT");
        }

        protected virtual string TableNameFormat(string value)
        {
            return TEMPORARY_PREFIXED + value;
        }

        private string GetTemporaryTableName(string value)
        {
            return IdentifiersFormat(TableNameFormat(value));
        }

        /// <summary>
        /// 构建用于本地实体查询的SqlQuery
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="dataPacket"></param>
        /// <returns></returns>
        protected virtual string CreateQueryText(ILocalEntity entity, ILocalDataPacket dataPacket)
        {
            // The table must already exist from CreateTemporaryTable, which builds the same name
            // from the same Id.
            return
            $"SELECT * FROM {GetTemporaryTableName(entity.Id)}";
        }

        /// <summary>
        /// 构建用于本地实体解析的预定义SQL
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected virtual string CreateTemporaryTable(ILocalEntity entity)
        {
            if (entity == null) return string.Empty;
            var sb = new StringBuilder();
            // With an empty TEMPORARY_KEYWORD this gives "CREATE  TABLE", whose extra space SQL
            // ignores.
            sb.AppendLine(
                $"CREATE {TEMPORARY_KEYWORD} TABLE " +
                $"{GetTemporaryTableName(entity.Id)}");
            sb.AppendLine("( ");
            // Every column is nullable, and an attribute type missing from _typeMapping throws
            // KeyNotFoundException. An attribute's binding is its column name already quoted.
            var attrs = entity.Attributes.Select(a => a.Binding + " " + GetDatabaseType(a.CLRDataTypeName) + " NULL");
            sb.AppendLine(String.Join(',', attrs));
            sb.AppendLine(" ); ");
            return sb.ToString();
        }

        protected virtual string CreateInsertStatement(ILocalEntity entity, ILocalDataPacket dataPacket)
        {
            // Any of these cases, or a packet with no rows, yields no statement, so the created
            // table stays empty.
            if (dataPacket == null || entity.Id != dataPacket.EntityId || dataPacket.Data == null)
                return string.Empty;
            var values = CreateInsertStatementValues(entity, dataPacket);
            if (string.IsNullOrEmpty(values)) return string.Empty;
            var sb = new StringBuilder();
            // Output shape: " INSERT INTO [E1] ", then the VALUES list, then ";" on its own line.
            sb.AppendLine($" INSERT INTO {GetTemporaryTableName(entity.Id)} ");
            sb.AppendLine(values);
            sb.AppendLine(";");
            return sb.ToString();
        }

        protected virtual string CreateInsertStatementValues(ILocalEntity entity, ILocalDataPacket dataPacket)
        {
            // Each row becomes "(v1,v2)", joined as "VALUES (1,'a'),(2,'b')"; an empty Data yields
            // an empty string.
            var types = entity.Attributes.Select(a => a.CLRDataTypeName).ToArray();
            //创建values
            var valueList = dataPacket.Data.Select(row =>
            {
                var cols = new List<string>();
                int index = 0;
                foreach (var col in row)
                {
                    cols.Add(GetDatabaseStyle(col, types[index]));
                    index++;
                }
                return '(' + string.Join(",", cols) + ')';
            });
            // Select is lazy, so every cell is formatted here, while string.Join enumerates the
            // rows.
            var rowsText = string.Join(",", valueList);
            return rowsText.Length == 0 ? string.Empty : "VALUES " + rowsText;
        }

        private string GetDatabaseType(string type)
        {
            return _typeMapping[type];
        }

        protected DataType GetDataType(string CLRType)
        {
            // Type.GetType returns null for a name it cannot resolve, and Type.GetTypeCode(null)
            // gives TypeCode.Empty, which falls to the default String case; Boolean and Char land
            // there too.
            switch (Type.GetTypeCode(Type.GetType(CLRType)))
            {
                //https://docs.microsoft.com/en-us/dotnet/api/system.typecode?redirectedfrom=MSDN&view=net-5.0
                //https://docs.microsoft.com/zh-cn/sql/t-sql/data-types/data-types-transact-sql?redirectedfrom=MSDN&view=sql-server-ver15
                //https://docs.microsoft.com/zh-cn/sql/t-sql/data-types/datetime-transact-sql?redirectedfrom=MSDN&view=sql-server-ver15
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return DataType.Integer;
                case TypeCode.Single:
                case TypeCode.Double:
                    return DataType.Float;
                case TypeCode.Decimal:
                    return DataType.Decimal;
                case TypeCode.String:
                    return DataType.String;
                case TypeCode.DateTime:
                    return DataType.DateTime;
                default:
                    return DataType.String;
            }
        }

        /// <summary>
        /// Example: (" ", "System.Int32") returns "null", while (" ", "System.String") goes on to
        /// the formatter as a string literal.
        /// </summary>
        public string GetDatabaseStyle(string value, string CLRType)
        {
            //null - null
            //空白字符串或者空白字符 - 如果是数值或者日期型等都转换为null，如果是字符型，转换为空白字符串或者空白字符
            if (value == null) return "null";
            if (string.IsNullOrWhiteSpace(value) && CLRType != typeof(string).FullName)
                return "null";
            // Dates are parsed with DateTime.Parse under the current culture before formatting,
            // and text it cannot parse throws FormatException; other types pass the raw text to
            // the formatter.
            var dataType = GetDataType(CLRType);
            //对于日期型要特殊处理一下
            if (dataType == DataType.DateTime)
                return _formatter.Format(dataType, DateTime.Parse(value)).FirstOrDefault();
            return _formatter.Format(dataType, value).FirstOrDefault();
        }
    }
}
