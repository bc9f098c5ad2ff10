/*
 * Describes one expected function argument as an immutable value: its data type, whether it may be
 * null, whether it takes an array, and a name and description. Every shorter constructor delegates
 * to the five-parameter one and fills in defaults.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    public sealed class ArgumentDescriptor
    {
        private readonly DataType _dataType;
        private readonly Boolean _isNullable;
        private readonly Boolean _isArray;
        private readonly String _name;
        private readonly String _description;

        /// <summary>
        /// Defaults to nullable and not an array, with an empty name and description.
        /// </summary>
        public ArgumentDescriptor(DataType dataType) : this(dataType, true, false, String.Empty, String.Empty)
        {
        }
        
        /// <summary>
        /// Sets the name and description but keeps the defaults of nullable and not an array.
        /// </summary>
        public ArgumentDescriptor(DataType dataType, String name, String description) : this(dataType, true, false, name, description)
        {
        }

        /// <summary>
        /// Sets both flags but leaves the name and description empty.
        /// </summary>
        public ArgumentDescriptor(DataType dataType, Boolean isNullable, Boolean isArray) : this(dataType, isNullable, isArray, String.Empty, String.Empty)
        {
        }

        /// <summary>
        /// Stores the values as given; name and description are not checked for null.
        /// </summary>
        public ArgumentDescriptor(DataType dataType, Boolean isNullable, Boolean isArray, String name, String description)
        {
            _dataType = dataType;
            _isNullable = isNullable;
            _isArray = isArray;
            _name = name;
            _description = description;
        }

        public DataType DataType
        {
            get { return _dataType; }
        }

        public Boolean IsNullable
        {
            get { return _isNullable; }
        }

        public Boolean IsArray
        {
            get { return _isArray; }
        }

        public String Name
        {
            get { return _name; }
        }

        public String Description
        {
            get { return _description; }
        }
    }
}
