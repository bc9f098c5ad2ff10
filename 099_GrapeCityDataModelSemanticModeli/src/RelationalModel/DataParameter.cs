/*
 * Wraps a provider DbParameter so the semantic model can use it as an IRelationalDataParameter.
 * Name and Value reads and writes go straight to the wrapped object, and NativeParameter hands it
 * to DataParameterCollection for the provider collection.
 */
using System;
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
	/// <summary>
	/// Represents a parameter to the relational database command in SemanticModel.
	/// </summary>
	public sealed class DataParameter : IRelationalDataParameter
	{
		/// <summary>
		/// A null parameter is rejected here, so no member needs its own null check.
		/// </summary>
		public DataParameter(DbParameter parameter)
		{
			if (parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}
			_parameter = parameter;
		}

		#region IDataParameter

		public DbParameter NativeParameter => _parameter;
		public string Name
		{
			get
			{
				return _parameter.ParameterName;
			}
			set
			{
				_parameter.ParameterName = value;
			}
		}
		public object Value
		{
			get
			{
				return _parameter.Value;
			}
			set
			{
				_parameter.Value = value; ;
			}
		}

		#endregion IDataParameter

		#region Fields
		private DbParameter _parameter;
		#endregion Fields
	}
}
