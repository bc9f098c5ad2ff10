/*
 * Response shape for a current-user query: Data wraps Me, which holds the user's id, name and role
 * names.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Account.Controllers
{
    public class MeRespModel
    {
        public MeDataModel Data { get; set; }
    }

    public class MeDataModel
    {
        public UserModel Me { get; set; }
    }

    public class UserModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<string> Roles { get; set; }
    }
}
