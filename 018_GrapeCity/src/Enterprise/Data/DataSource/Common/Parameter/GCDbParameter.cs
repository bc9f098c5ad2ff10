/*
 * A DbParameter whose name is normalized to start with "@" and whose Value and DbType are kept
 * consistent. Until DbType is set explicitly, each non-null Value infers the DbType from its
 * runtime type. After that, values are converted to the CLR type mapped from the DbType. Flags
 * mark data-source, cursor and date parameters, and an output cursor parameter yields its rows
 * through a supplied reader delegate.
 */
using System;
using System.Data;
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Parameter
{
    public class GCDbParameter : DbParameter
    {
        /// <summary>
        /// Set only by the DbType setter (ResetDbType goes through it too) and never cleared; it
        /// decides whether Value infers the type or converts to it.
        /// </summary>
        private bool _dbTypeInited;
        private DbType _dbType;
        private object _value;
        private string _name;

        public GCDbParameter()
        {
            _dbTypeInited = false;
            _dbType = DbType.String;
            _value = null;
            _name = string.Empty;
            Direction = ParameterDirection.Input;
            IsNullable = true;
            SourceColumnNullMapping = false;
        }

        public GCDbParameter(string name) : this()
        {
            ParameterName = name;
        }

        public GCDbParameter(string name, object value) : this(name)
        {
            Value = value;
        }

        /// <summary>
        /// Value is assigned before DbType, so the type is first inferred from the value, and then
        /// the value is converted to the given DbType.
        /// </summary>
        public GCDbParameter(string name, DbType dbType, object value) : this(name, value)
        {
            DbType = dbType;
        }

        public override string ParameterName
        {
            get { return _name; }
            set
            {
                // Null, empty or whitespace-only names become empty; other names are trimmed and
                // get "@" when it is missing, so " id " becomes "@id".
                if (string.IsNullOrEmpty(value))
                {
                    _name = string.Empty;
                    return;
                }

                string name = value.Trim();
                if (string.IsNullOrEmpty(name))
                {
                    _name = string.Empty;
                    return;
                }

                if (name.StartsWith("@"))
                {
                    _name = name;
                    return;
                }

                _name = "@" + name;
            }
        }

        public override DbType DbType
        {
            get { return _dbType; }
            set
            {
                _dbType = value;
                _dbTypeInited = true;

                // Switching the type converts a held value at once, so text that cannot be parsed
                // into the mapped type throws from Convert.ChangeType right here.
                if (!FunctionHelper.IsNull(_value))
                {
                    _value = Convert.ChangeType(_value, DataTypeHelper.GetTypeFromDbType(_dbType));
                }
            }
        }

        public override object Value
        {
            get { return _value; }
            set
            {
                _value = value;

                // Before any explicit DbType, a non-null value sets the type from its runtime
                // type; a null value leaves the previous type unchanged.
                if (!_dbTypeInited)
                {
                    if (!FunctionHelper.IsNull(_value))
                    {
                        _dbType = DataTypeHelper.GetDbTypeFromType(_value.GetType());
                    }
                    return;
                }

                // Once the type is explicit, a value whose runtime type differs from the mapped
                // type is converted; values that FunctionHelper.IsNull reports as null are stored
                // as given.
                if (!FunctionHelper.IsNull(_value)
                    && _value.GetType() != DataTypeHelper.GetTypeFromDbType(_dbType))
                {
                    _value = Convert.ChangeType(_value, DataTypeHelper.GetTypeFromDbType(_dbType));
                }
            }
        }

        public override ParameterDirection Direction { get; set; }

        public override bool IsNullable { get; set; }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override void ResetDbType()
        {
            // Derives the type from the current value (String when null); because it uses the
            // DbType setter, the type then counts as explicitly set.
            DbType = Value == null ? DbType.String : DataTypeHelper.GetDbTypeFromType(Value.GetType());
        }

        public bool IsDataSourceParameter { get; set; }

        public bool IsCursor { get; set; }

        public bool IsDate { get; set; }

        public DbDataReader Read()
        {
            // Only an output parameter flagged as a cursor may be read; anything else throws
            // GcException E_60000. The rows come from FuncReadParameterValue, which must be
            // assigned beforehand.
            if (this.Direction != System.Data.ParameterDirection.Output || !this.IsCursor)
                throw new GcException(GcErrorCode.E_60000);
            return this.FuncReadParameterValue();
        }

        public Func<DbDataReader> FuncReadParameterValue { get; set; }
    }
}
