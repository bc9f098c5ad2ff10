/*
 * Schema item for one result column, carrying its CLR type and zero-based position;
 * SemanticDataReader.GetSchema builds one per visible column, with semantic fields first.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Data.Definition
{
    public sealed class Column : SchemaItem
    {
        #region Constructors

        public Column( string name, Type dataType, int ordinalNumber )
            : base( name )
        {
            this.DataType = dataType;
            this.OrdinalNumber = ordinalNumber;
        }

        #endregion

        #region Public Properties

        public Type DataType { get; private set; }

        public int OrdinalNumber { get; private set; }

        #endregion
    }
}
