using System.Data;
using System.Globalization;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.RelationalProvider.Definition
{
    /// <summary>
    /// The data source view of relational data sources: its tables, columns, constraints and
    /// relations are kept in a DataSet, which is saved as the view's XML schema.
    /// </summary>
    public class RelationalDataSourceView : DataSourceView
    {
        internal const string ProviderName = "GrapeCity.DataModel.RelationalProvider.RelationalDataSourceViewProvider, GrapeCity.DataModel.RelationalProvider";

        private DataSet _dataSet;
        private TableCollection _tables;
        private RelationCollection _relations;

        public RelationalDataSourceView() : this(new DataSet { Locale = CultureInfo.InvariantCulture })
        {
        }

        public RelationalDataSourceView(DataSet dataSet)
        {
            DataSet = dataSet;
        }

        public override string Provider => ProviderName;

        public string SchemaVersion { get; set; }

        public string Description { get; set; }

        public DataSet DataSet
        {
            get { return _dataSet; }
            set
            {
                _dataSet = value;
                _tables = new TableCollection(this, value.Tables);
                _relations = new RelationCollection(this);
            }
        }

        public TableCollection Tables => _tables;

        public RelationCollection Relations => _relations;
    }
}
