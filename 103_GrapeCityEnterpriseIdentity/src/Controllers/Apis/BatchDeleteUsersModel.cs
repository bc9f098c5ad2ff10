/*
 * Holds a list of user id strings; the list may stay null if unset.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class BatchDeleteUsersModel
    {
        public List<string> UserIds { get; set; }
    }
}
