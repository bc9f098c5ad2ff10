using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.SQLite.Internal;
using System;
using System.Linq;
using System.Data.SQLite;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.SQLite
{
    /// <summary>
    /// Wraps a SQLite command so the shared data layer can run it, rewriting array parameters and
    /// converting reader values to each column's reported type.
    /// </summary>
    public class GcSqliteCommand : DbCommandWrap<SQLiteConnection, SQLiteCommand, SQLiteParameter>
    {
        #region Constructor

        public GcSqliteCommand() : base()
        {
        }

        internal GcSqliteCommand(GcSqliteConnection connection) : base(connection)
        {
        }

        #endregion

        #region ParameterConverter

        //SQLite does not support array parameter, so convert array parameter to various single parameters.
        protected override bool NeedArrayParameterConversion => true;

        #endregion

        #region ProviderInfo

        protected override ProviderInfoBase ProviderInfo => new SqliteProviderInfo();

        #endregion

        #region CreateCommand

        protected override SQLiteCommand CreateInnerCommand(SQLiteConnection connection) => connection.CreateCommand();

        #endregion

        #region Parameter

        protected override SQLiteParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var innerParameter = UnderlyingCommand.CreateParameter();
            // The leading '@' is stripped before quoting so a name that already carries one is not
            // prefixed twice.
            innerParameter.ParameterName = ProviderInfo.FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            innerParameter.Value = genericParameter.Value;
            return innerParameter;
        }

        #endregion

        #region Reader

        /// <summary>
        /// Each column's type is read once up front as the reader's field type; each value is
        /// converted to the type the inner reader reports in its own row (a column with no declared
        /// type, such as a SUM, takes each row's value type), and one reporting DBNull passes through.
        /// </summary>
        protected override DbDataReader ConvertDbDataReader(DbDataReader innercommandDataReader)
        {
            var colCount = innercommandDataReader.FieldCount;
            var clrTypes = Enumerable.Range(0, colCount).Select(i =>
            {
                var t = innercommandDataReader.GetFieldType(i);
                return t == typeof(DBNull) ? null : t;
            }).ToArray();
            var accessors = clrTypes.Select(t => new DataAccessor<SQLiteDataReader>((innerReader, ordinal) =>
            {
                var value = innerReader.GetValue(ordinal);
                // Nulls are normalised to DBNull before conversion, since Convert.ChangeType
                // cannot turn DBNull into a value type.
                if (value == null || value == DBNull.Value)
                    return DBNull.Value;
                // A stored value whose type differs from the column's declared type is coerced to
                // it; a value that cannot convert throws here.
                var type = innerReader.GetFieldType(ordinal);
                return type == typeof(DBNull) ? value : Convert.ChangeType(value, type);
            })).ToArray();
            return new DbDataReaderConverter.ReaderWrap<SQLiteDataReader>(innercommandDataReader as SQLiteDataReader, accessors, clrTypes);
        }

        #endregion

    }
}
