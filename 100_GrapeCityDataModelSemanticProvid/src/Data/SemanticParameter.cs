/*
 * Parameter with a name and a value that remembers whether a value was ever assigned.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    public sealed class SemanticParameter : IDataParameter
    {
        #region Constructors

        public SemanticParameter()
        {
        }

        #endregion

        #region Fields

        private object _value;
        private bool _isValueSpecified;

        #endregion

        #region Internal Properties

        internal bool IsValueSpecified
        {
            get { return this._isValueSpecified; }
        }

        #endregion

        #region IDataParameter Members

        public string Name { get; set; }

        public object Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // Assigning null stores DBNull.Value and still marks the value as specified, so
                // IsValueSpecified tells never-set apart from set-to-null; before any assignment
                // Value returns null.
                value = value ?? DBNull.Value;

                this._isValueSpecified = true;
                this._value = value;
            }
        }

        #endregion
    }
}
