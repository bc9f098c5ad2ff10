/*
 * Wraps a semantic model as a schema item named by the model's Id in the "D" format;
 * SemanticConnection.GetDataSourceSchema returns one of these for the loaded model.
 */
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Data.Definition
{
    public sealed class SchemaModelItem : SchemaItem
    {
        #region Constructors

        public SchemaModelItem( SemanticModel model )
            : base( model.Id.ToString( "D" ) )
        {
            this.Model = model;
        }

        #endregion

        #region Public Properties

        public SemanticModel Model { get; private set; }

        #endregion
    }
}
