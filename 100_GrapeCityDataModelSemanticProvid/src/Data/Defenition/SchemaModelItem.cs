/*
 * Wraps a semantic model as a schema item whose name is the model's Id rendered with the "D"
 * format, and keeps the model itself available through Model.
 */
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Data.Defenition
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
