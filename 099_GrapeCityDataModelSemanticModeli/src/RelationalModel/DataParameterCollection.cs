/*
 * Keeps its own list of semantic-model parameters beside a provider DbParameterCollection. Add
 * stores every parameter in the list, and for relational ones it also adds the wrapped native
 * parameter to the provider collection. Enumeration reads only the list.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
	/// <summary>
	/// Represents a collection of parameters relevant to a data-source in SemanticModel.
	/// </summary>
	public sealed class DataParameterCollection : IDataParameterCollection
	{
		private readonly DbParameterCollection _parameterCollection;
		/// <summary>
		/// Starts empty, so parameters already in the provider collection when it is wrapped are
		/// never enumerated.
		/// </summary>
		List<IDataParameter> _list = new List<IDataParameter>();

		public DataParameterCollection(DbParameterCollection parameterCollection)
		{
			if (parameterCollection == null)
			{
				throw new ArgumentNullException("parameterCollection");
			}

			_parameterCollection = parameterCollection;
		}

		#region IEnumerable<IDataParameter>

		public IEnumerator<IDataParameter> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion IEnumerable<IDataParameter>

		#region IDataParameterCollection

		public void Add(IDataParameter parameter)
		{
			_list.Add(parameter);
			// Other IDataParameter types stay in the list only and never reach the provider
			// collection.
			if (parameter is IRelationalDataParameter param)
			{
                		_parameterCollection.Add(param.NativeParameter);
			}
		}

		#endregion IDataParameterCollection
	}
}
