using GrapeCity.Enterprise.Storage.Facade;

using static GrapeCity.Enterprise.Storage.Extension.InternalStorageSessionFactoryExtensions12032021;

namespace GrapeCity.Enterprise.Storage.Extension
{
    /// <summary>
    /// StorageSessionFactory extensions.
    /// </summary>
    public static class StorageSessionFactoryExtensions12032021
    {
        /// <summary>
        /// Get <see cref="IRawSQLFacade"/>
        /// </summary>
        /// <param name="sessionFactory"></param>
        /// <returns></returns>
        public static IRawSQLFacade RawSQLFacade(this IStorageSessionFactory sessionFactory) => sessionFactory.Extend12032021().RawSQLFacade;
    }
}
