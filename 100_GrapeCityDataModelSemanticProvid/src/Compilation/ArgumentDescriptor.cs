/*
 * Immutable description of one argument: its data type, whether it accepts null, whether it is an
 * array, and an optional name and description. The shorter constructors all chain into the
 * five-argument one and fill in defaults, and the values are read back only through read-only
 * properties.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    public sealed class ArgumentDescriptor
    {
        #region Private Fields

        private readonly DataType _dataType;
        private readonly bool _isNullable;
        private readonly bool _isArray;
        private readonly string _name;
        private readonly string _description;

        #endregion

        #region Constructors

        /// <summary>
        /// Defaults to a nullable, non-array argument with empty name and description, so Name and
        /// Description are not null through this overload.
        /// </summary>
        public ArgumentDescriptor( DataType dataType )
            : this( dataType, true, false, string.Empty, string.Empty )
        {
        }

        public ArgumentDescriptor( DataType dataType, string name, string description )
            : this( dataType, true, false, name, description )
        {
        }

        /// <summary>
        /// Keeps the given nullability and array flags but leaves Name and Description as empty
        /// strings.
        /// </summary>
        public ArgumentDescriptor( DataType dataType, bool isNullable, bool isArray )
            : this( dataType, isNullable, isArray, string.Empty, string.Empty )
        {
        }

        /// <summary>
        /// Stores every value as given without checks, so a null name, description or data type
        /// passes straight through to the properties.
        /// </summary>
        public ArgumentDescriptor( DataType dataType, bool isNullable, bool isArray, string name, string description )
        {
            this._dataType = dataType;
            this._isNullable = isNullable;
            this._isArray = isArray;
            this._name = name;
            this._description = description;
        }

        #endregion

        #region Public Properties

        public DataType DataType
        {
            get
            {
                return this._dataType;
            }
        }

        public bool IsNullable
        {
            get
            {
                return this._isNullable;
            }
        }

        public bool IsArray
        {
            get
            {
                return this._isArray;
            }
        }

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
        }

        #endregion
    }
}
