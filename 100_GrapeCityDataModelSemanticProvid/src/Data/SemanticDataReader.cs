/*
 * Presents semantic fields in front of the underlying reader's remaining columns. The constructor
 * collects the source columns that semantic fields consume into a hidden set. Initialize then
 * builds the names array, one value provider per semantic field, and a map from each visible
 * underlying position to its real ordinal. Each IDataRecord call splits on the field index:
 * indexes below the number of semantic fields go to a provider, and the rest go through the map to
 * the underlying reader. Read, NextResult and Dispose pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticProvider.Querying;
using Field = GrapeCity.DataModel.SemanticProvider.Querying.Field;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    public sealed class SemanticDataReader : IDataReader
    {
        #region Fields

        private readonly IDataReader _reader;
        private readonly List<Field> _fields;
        private readonly int _fieldCount;
        private readonly string[] _names;
        private readonly int[] _fieldIndexMap;
        private readonly List<string> _hiddenFields = new List<string>();
        private readonly CustomValueProvider[] _customValueProviders;

        #endregion

        #region Constructors

        internal SemanticDataReader( IDataReader reader, IEnumerable<Field> fields )
        {
            this._reader = reader;
            // Materializes fields once, since they are walked twice below.
            var list = fields as List<Field> ?? fields.ToList();
            this._fields = new List<Field>( list );

            // A set keeps each hidden name once even when several fields consume the same column,
            // which keeps the count below consistent.
            var hiddenFields = new HashSet<string>();
            foreach( var field in list )
            {
                var simpleField = field as SimpleField;
                var complexField = field as ComplexField;
                if( simpleField != null && !hiddenFields.Contains( simpleField.Source ) )
                {
                    hiddenFields.Add( simpleField.Source );
                }
                if( complexField != null )
                {
                    foreach( var hiddenField in complexField.HiddenFields.Where( x => !hiddenFields.Contains( x ) ) )
                    {
                        hiddenFields.Add( hiddenField );
                    }
                }
            }
            this._hiddenFields.AddRange( hiddenFields );

            // Example: underlying columns A, B, C and D, a simple field with Source A, and a
            // complex field with Fields [B] and HiddenFields [C]. Hidden is {A, C}, so the count
            // is 2 + 4 - 2 = 4, the names become the two field names followed by B and D, and the
            // map is [1, 3]. This holds when every hidden name matches exactly one underlying
            // column.
            this._fieldCount = this._fields.Count + this._reader.FieldCount - this._hiddenFields.Count;
            this._names = new string[this._fieldCount];
            this._fieldIndexMap = new int[this._fieldCount - this._fields.Count];
            this._customValueProviders = new CustomValueProvider[this._fields.Count];

            this.Initialize();
        }

        #endregion

        #region Private Methods

        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
        private void Initialize()
        {
            var index = 0;
            foreach( var field in this._fields )
            {
                this._names[index] = field.Name;

                var simpleField = field as SimpleField;
                var complexField = field as ComplexField;
                if( simpleField != null )
                {
                    // A simple field reads its single source column, typed as Object.
                    this._customValueProviders[index] = new CustomValueMapper( this._reader, this._reader.GetOrdinal( simpleField.Source ), DataType.Object );
                }

                if( complexField != null )
                {
                    var indexes = new List<int>();
                    indexes.AddRange( complexField.Fields.Select( x => this._reader.GetOrdinal( x ) ) );
                    indexes.AddRange( complexField.HiddenFields.Select( x => this._reader.GetOrdinal( x ) ) );
                    // The complex field from the example gets ordinals [1, 2] and so uses the
                    // hasher; with exactly one column it would be mapped directly instead.
                    if( indexes.Count == 1 )
                    {
                        this._customValueProviders[index] = new CustomValueMapper( this._reader, indexes[0] );
                    }
                    else
                    {
                        this._customValueProviders[index] = new CustomValueHasher( this._reader, indexes.ToArray() );
                    }
                }

                index++;
            }

            // The second pass reuses index for the visible underlying columns, placing their names
            // after the semantic fields in their original order.
            index = 0;
            for( var i = 0; i < this._reader.FieldCount; i++ )
            {
                var fieldName = this._reader.GetName( i );
                if( !this._hiddenFields.Contains( fieldName ) )
                {
                    this._fieldIndexMap[index] = i;
                    this._names[index + this._fields.Count] = fieldName;
                    index++;
                }
            }
        }

        #endregion

        #region IDataReader Members

        public IEnumerable<SchemaItem> GetSchema()
        {
            var items = new List<SchemaItem>();
            // Schema ordinals are this reader's own positions, not the underlying ones.
            for( var i = 0; i < this._fields.Count; i++ )
            {
                items.Add( new Definition.Column( this._names[i], this._customValueProviders[i].GetFieldType(), i ) );
            }

            for( var i = 0; i < this._fieldCount - this._fields.Count; i++ )
            {
                items.Add( new Definition.Column( this._names[i + this._fields.Count], this._reader.GetFieldType( this._fieldIndexMap[i] ), i + this._fields.Count ) );
            }
            return items;
        }

        public bool Read()
        {
            return this._reader.Read();
        }

        public bool NextResult()
        {
            return this._reader.NextResult();
        }

        public void Dispose()
        {
            this._reader.Dispose();
        }

        #endregion

        #region Public Properties

        public int FieldCount
        {
            get
            {
                return this._fieldCount;
            }
        }

        #endregion

        #region IDataRecord Members

        public Type GetFieldType( int fieldIndex )
        {
            // Indexes at or past the semantic field count are shifted and mapped; in the example,
            // index 2 maps to underlying ordinal 1 for B and index 3 to 3 for D.
            if( fieldIndex >= this._fields.Count )
            {
                return this._reader.GetFieldType( this._fieldIndexMap[fieldIndex - this._fields.Count] );
            }
            return this._customValueProviders[fieldIndex].GetFieldType();
        }

        public string GetName( int fieldIndex )
        {
            return this._names[fieldIndex];
        }

        public int GetOrdinal( string fieldName )
        {
            // Returns -1 for an unknown name instead of throwing; when names repeat, the first
            // wins, and that is a semantic field.
            return Array.IndexOf<string>( this._names, fieldName );
        }

        public object GetValue( int fieldIndex )
        {
            try
            {
                // Failures from the providers, the underlying reader and an out-of-range index are
                // all wrapped in SemanticException.
                return fieldIndex < this._fields.Count ? this._customValueProviders[fieldIndex].GetValue() : this._reader.GetValue( this._fieldIndexMap[fieldIndex - this._fields.Count] );
            }
            catch( Exception ex )
            {
                throw new SemanticException( "Unable to get value.", ex );
            }
        }

        public IDataReader GetData( int fieldIndex )
        {
            // Unlike GetValue, errors here reach the caller unwrapped.
            if( fieldIndex >= this._fields.Count )
            {
                return this._reader.GetData( this._fieldIndexMap[fieldIndex - this._fields.Count] );
            }
            return this._customValueProviders[fieldIndex].GetData();
        }

        #endregion
    }
}
