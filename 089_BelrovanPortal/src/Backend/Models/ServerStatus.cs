/*
 * Models the backend status. Once ServerInitializing is false, BackendClient keeps the result for
 * the rest of the process.
 */
using System.Collections.Generic;

namespace Belrovan.Portal.Backend.Models
{
    public class ServerStatus
    {
        public bool ServerInitializing { get; set; }

        public List<Info> InfoList { get; set; }
    }

    public class Info
    {
        public string MsgKey { get; set; }
        public object Context { get; set; }
    }
}
