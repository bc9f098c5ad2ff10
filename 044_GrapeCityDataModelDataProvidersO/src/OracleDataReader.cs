/*
 * Adapts the managed Oracle client's data reader to the data model's reader interface by
 * forwarding field access, row and result-set movement, and disposal to the wrapped native reader.
 * Schema description is handed to the schema provider, which is given the native reader. Nested
 * readers from GetData are wrapped again with the same schema provider, so they behave like the
 * outer one.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.DataProviders.Oracle
{

	class OracleDataReader : IDataReader
	{
		private readonly SchemaProvider _schemaProvider;
		private readonly global::Oracle.ManagedDataAccess.Client.OracleDataReader _dataReader;

		/// <summary>
		/// Both arguments are required; a null for either throws ArgumentNullException before any
		/// field is assigned.
		/// </summary>
		public OracleDataReader(global::Oracle.ManagedDataAccess.Client.OracleDataReader dataReader, SchemaProvider schemaProvider)
		{
			if (dataReader == null)
			{
				throw new ArgumentNullException("dataReader");
			}

			if (schemaProvider == null)
			{
				throw new ArgumentNullException("schemaProvider");
			}

			_dataReader = dataReader;
			_schemaProvider = schemaProvider;
		}

		#region IDataReader Members
		public void Dispose()
		{
			// Disposing the wrapper disposes the native reader it holds, so the native reader
			// should not be used after this.
			_dataReader.Dispose();
		}

		public int FieldCount
		{
			get { return _dataReader.FieldCount; }
		}

		public System.Type GetFieldType(int fieldIndex)
		{
			return _dataReader.GetFieldType(fieldIndex);
		}

		public string GetName(int fieldIndex)
		{
			return _dataReader.GetName(fieldIndex);
		}

		public int GetOrdinal(string fieldName)
		{
			return _dataReader.GetOrdinal(fieldName);
		}

		public object GetValue(int fieldIndex)
		{
			return ReadValue(fieldIndex);
		}

		private object ReadValue(int fieldIndex)
		{
			return _dataReader.GetValue(fieldIndex);
		}

		public IDataReader GetData(int fieldIndex)
		{
			// The nested reader is cast to the Oracle reader type, so a nested reader of another
			// type throws InvalidCastException; it shares this reader's schema provider.
			return new OracleDataReader((global::Oracle.ManagedDataAccess.Client.OracleDataReader)_dataReader.GetData(fieldIndex), _schemaProvider);
		}



		public IEnumerable<SchemaItem> GetSchema()
		{
			// The schema comes from the schema provider applied to the native reader, not from
			// this class.
			return _schemaProvider.GetSchema(_dataReader);
		}


		public bool Read()
		{
			return _dataReader.Read();
		}

		public bool NextResult()
		{
			return _dataReader.NextResult();
		}

		#endregion
	}
}
