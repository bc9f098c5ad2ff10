/*
 * Base controller whose responses are marked not cacheable and not storable.
 */
using Microsoft.AspNetCore.Mvc;

namespace Grapecity.Enterprise.Server.Account.Controllers
{
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public class NoCacheControllerBase : Controller
    {
    }
}
