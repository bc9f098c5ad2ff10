/*
 * A reader with no rows, no further result sets and no fields, for places that need an IDataReader
 * holding nothing.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    internal sealed class EmptyDataReader : IDataReader
    {
        /// <summary>
        /// Returns null, not an empty sequence, so callers must check before enumerating.
        /// </summary>
        public IEnumerable<GrapeCity.DataModel.SemanticModeling.Data.Definition.SchemaItem> GetSchema()
        {
            return null;
        }
        
        public bool Read()
        {
            return false;
        }
        
        public bool NextResult()
        {
            return false;
        }
        
        public int FieldCount
        {
            get { return 0; }
        }

        /// <summary>
        /// With FieldCount at 0 every index is out of range, so each field accessor throws.
        /// </summary>
        public Type GetFieldType(int fieldIndex)
        {
            throw new IndexOutOfRangeException("fieldIndex is out of range");
        }
        
        public string GetName(int fieldIndex)
        {
            throw new IndexOutOfRangeException("fieldIndex is out of range");
        }

        /// <summary>
        /// Throws IndexOutOfRangeException for any name as well, since no field can match.
        /// </summary>
        public int GetOrdinal(string fieldName)
        {
            throw new IndexOutOfRangeException("fieldIndex is out of range");
        }

        public object GetValue(int fieldIndex)
        {
            throw new IndexOutOfRangeException("fieldIndex is out of range");
        }

        public IDataReader GetData(int fieldIndex)
        {
            throw new IndexOutOfRangeException("fieldIndex is out of range");
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
