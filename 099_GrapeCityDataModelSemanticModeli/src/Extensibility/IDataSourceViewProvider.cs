/*
 * Combines connection, command builder and binding creation into one provider contract. It adds
 * factories for readers and writers of data source views over LancerXmlReader and LancerXmlWriter,
 * plus both generators; the data source view generator is chosen by a provider name string.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.Serialization;

namespace GrapeCity.DataModel.SemanticModeling.Extensibility;

public interface IDataSourceViewProvider : IDbProviderFactory, IBindingFactory
{
	#region Methods
	IDataSourceViewReader CreateReader();
	IDataSourceViewWriter CreateWriter();
	IDataSourceViewGenerator CreateDataSourceViewGenerator(string provider);
	ISemanticModelGenerator CreateSemanticModelGenerator();
	#endregion
}

public interface IDataSourceViewReader
{
	#region Methods
	DataSourceView Read(LancerXmlReader reader);
	Binding ReadBinding(LancerXmlReader reader);
	#endregion
}

public interface IDataSourceViewWriter
{
	#region Methods
	void Write(DataSourceView dataSourceView, LancerXmlWriter writer);
	void WriteBinding(Binding binding, LancerXmlWriter reader);
	#endregion
}
