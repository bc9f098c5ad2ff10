/*
 * Provides one shared serialization manager for data source views. It is set up with surrogates
 * for the relational view, the data source collection and the relational data source. Other
 * classes reach it through Instance, either reading and writing a whole view with ReadDsv and
 * WriteDsv or fetching a single surrogate.
 */
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Serialization
{
	public class DataSourceViewSerializationManager : SerializationManager<DataSourceView>
	{
		private DataSourceViewSerializationManager()
		{
			AddSurrogate(new RelationalDataSourceViewSurrogate(this));
			AddSurrogate(new DataSourceCollectionSurrogate(this));
			AddSurrogate(new RelationalDataSourceSurrogate(this));
		}

		public static DataSourceViewSerializationManager Instance { get { return ManagerInstance; } }

		internal DataSourceView ReadDsv(LancerXmlReader reader)
		{
			return Read(reader);
		}

		internal void WriteDsv(DataSourceView element, LancerXmlWriter writer)
		{
			Write(element, writer);
		}

		private void AddSurrogate(Surrogate<DataSourceView> surrogate)
		{
			// Each surrogate is registered both under its element name and under its object type.
			AddSurrogateByElementName(surrogate);
			AddSurrogateByObjectType(surrogate);
		}

		private static readonly DataSourceViewSerializationManager ManagerInstance = new DataSourceViewSerializationManager();
	}
}
