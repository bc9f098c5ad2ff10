/*
 * Adapts the shared data source view manager to the view reader and writer interfaces. Whole views
 * are forwarded to ReadDsv and WriteDsv. Reading or writing a binding is not supported and throws
 * NotSupportedException.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using System;

namespace GrapeCity.DataModel.RelationalProvider.Serialization
{
	internal class RelationalDataSourceViewReaderWriter : IDataSourceViewReader, IDataSourceViewWriter
	{
		public DataSourceView Read(LancerXmlReader reader)
		{
			return DataSourceViewSerializationManager.Instance.ReadDsv(reader);
		}

		public Binding ReadBinding(LancerXmlReader reader)
		{
			throw new NotSupportedException();
		}

		public void Write(DataSourceView dataSourceView, LancerXmlWriter writer)
		{
			DataSourceViewSerializationManager.Instance.WriteDsv(dataSourceView, writer);
		}

		public void WriteBinding(Binding binding, LancerXmlWriter reader)
		{
			throw new NotSupportedException();
		}
	}
}
