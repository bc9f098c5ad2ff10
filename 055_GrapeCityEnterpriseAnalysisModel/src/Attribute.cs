/*
 * Exposes a model attribute to the query layer under a chosen name. Nullability and blob status
 * are read from the wrapped column on each access, while DataType, TypeName and Entity are set
 * after construction by other code.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using IAttribute = GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IAttribute;
using IEntity = GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions.IEntity;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
	class Attribute : ModelItem, IAttribute
	{
		protected GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IAttribute _column;
        /// <summary>
        /// Null for custom-SQL attributes, which pass no column name.
        /// </summary>
        string _dbColumnName;

		internal Attribute(string name, GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IAttribute col, string dbColumnName)
		{
			this.Name = name;
			this._column = col;
            _dbColumnName = dbColumnName;
		}

		public DataType DataType { get; internal set; }

		public bool Nullable
		{
			get { return _column.IsNullable; }
		}

		public bool IsBlob
		{
			get { return AttributeLogicalDataType.Blob == _column.DataType; }
		}

		public IEntity Entity { get; set; }

        public string DbColumnName => _dbColumnName;

        public Type TypeName { get; internal set; }
    }
}
