using GrapeCity.Enterprise.Storage.Facade;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    /// <summary>
    /// Контроль доступа к загрузке документов
    /// </summary>
    /// <remarks>
    /// Если определенный тип документа не описан в списке типов этого класса,
    /// то загрузка без дополнительных прав разрешена
    /// </remarks>
    public static class UploadAccessControl
    {
        #region UploadAccessMatrix - матрица доступа к загрузке документов
        /// <summary>
        /// Матрица доступа к типам документов при загрузке
        /// </summary>
        private static IDictionary<string, UploadAccessList> accessMatrix;
        private class UploadAccessList
        {
            /// <summary>
            /// Разрешенные роли пользователей
            /// </summary>
            public IEnumerable<string> AllowedRoles { get; set; }
        }
        #endregion

        /// <summary>
        /// Следует ли разрешать загрузку документа с заданным расширением для пользователя
        /// </summary>
        /// <param name="fileExtension">Расширение загружаемого файла</param>
        /// <param name="user">Пользователь</param>
        /// <returns>true - разрешить</returns>
        public static bool CheckUploadAccess(string fileExtension, IUser user)
        {
            // The extension is looked up as given, with no leading dot and a case-sensitive key.
            // For example "RDLX" or ".rdlx" would not match and would be allowed without any role.
            var isExtensionAllowed = accessMatrix.ContainsKey(fileExtension);
            if (!isExtensionAllowed)
            {
                return true;
            }

            // Role names are compared ignoring case. A user with no roles is denied for every
            // listed extension.
            return user.Roles.Any(role => accessMatrix[fileExtension]
                                        .AllowedRoles.Contains(role, System.StringComparer.InvariantCultureIgnoreCase));
        }
        /// <summary>
        /// The matrix is filled once, when the type is first used. Add throws if the same extension
        /// is listed twice.
        /// </summary>
        static UploadAccessControl()
        {
            accessMatrix = new Dictionary<string, UploadAccessList>();

            //Создание семантических моделей
            accessMatrix.Add("smdsc", new UploadAccessList { AllowedRoles = new string[] { "create-semantic-model" } });
            accessMatrix.Add("modelx", new UploadAccessList { AllowedRoles = new string[] { "create-semantic-model" } });

            accessMatrix.Add("dsc", new UploadAccessList { AllowedRoles = new string[] { "create-data-source" } });

            accessMatrix.Add("dst", new UploadAccessList { AllowedRoles = new string[] { "create-dataset" } });
            accessMatrix.Add("cdst", new UploadAccessList { AllowedRoles = new string[] { "create-dataset" } });
            accessMatrix.Add("sdst", new UploadAccessList { AllowedRoles = new string[] { "create-dataset" } });

            accessMatrix.Add("dbd", new UploadAccessList { AllowedRoles = new string[] { "create-dashboard" } });

            accessMatrix.Add("rdl", new UploadAccessList { AllowedRoles = new string[] { "create-report" } });
            accessMatrix.Add("rdlx", new UploadAccessList { AllowedRoles = new string[] { "create-report" } });
            accessMatrix.Add("rdlx-template", new UploadAccessList { AllowedRoles = new string[] { "create-report" } });
            accessMatrix.Add("rdlx-master", new UploadAccessList { AllowedRoles = new string[] { "create-report" } });


            accessMatrix.Add("wbp", new UploadAccessList { AllowedRoles = new string[] { "create-web-page" } });

        }
    }
}
