using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// Instance of this type makes <see cref="IDataSourceCharacter"/> instance 
    /// that represents information and functions by the type of given DataSource.
    /// </summary>
    public interface IDataSourceCharacterResolver
    {
        /// <summary>
        /// Makes <see cref="IDataSourceCharacter"/> instance that represents information
        /// and functions by the type of given <see cref="IDataSource"/>.
        /// </summary>
        IDataSourceCharacter Resolve(IDataSource datasource);

    }

}
