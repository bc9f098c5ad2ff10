/*
 * Opens a storage session as the local admin user and passes it to
 * ConfigurationUtils.V5_1_To_V6_0.UpdateSetting, which updates the stored settings.
 */
using StorageFacade = GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Utils
{
    public class ConfigurationHelper
    {
        public static void tryUpdateSetting(StorageFacade.IStorageSessionFactory sessionFactory)
        {
            var session = sessionFactory.OpenSession(StorageFacade.Users.LocalAdmin);
            ConfigurationUtils.V5_1_To_V6_0.UpdateSetting(session);
        }
    }
}
