using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    /// <summary>
    /// Exception thrown by a deployer that is considered not a system error, but a result of task misconfiguration
    /// </summary>
    /// <remarks>
    /// Message key should be set in all exceptions derived from this one
    /// </remarks>
    internal class DeploymentException : Exception, ILocalizable
    {
        /// <summary>
        /// Leaves ErrorMessageKey unset, which the class remarks ask derived exceptions to avoid.
        /// </summary>
        public DeploymentException() { }
        public string ErrorMessageKey { get; set; }
        public Dictionary<string, string> Context { get; set; }
        /// <summary>
        /// Context is optional; when omitted it stays null, so readers of Context must allow for
        /// null.
        /// </summary>
        public DeploymentException(string messageKey, Dictionary<string, string> context = null)
        {

            ErrorMessageKey = messageKey;
            Context = context;
        }


    }


}
