using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// Instance of this type makes <see cref="IDatasourceSchema"/> instance
    /// that represents all schema informations of given DataSource.
    /// </summary>
    public interface IDataSourceSchemaResolver
    {
        /// <summary>
        /// Makes <see cref="IDatasourceSchema"/> instance that represents all schema
        /// informations of given <see cref="IDataSource"/>.
        /// </summary>
        IDatasourceSchema Resolve(IDataSource datasource);

    }

}
