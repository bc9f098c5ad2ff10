using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    /// <summary>
    /// Pairs an i18n error message key with its placeholder values so the message can be translated
    /// rather than stored as fixed text.
    /// </summary>
    internal interface ILocalizable
    {
        /// <summary>
        /// Cache the localized error message key for exception translating through i18n
        /// </summary>
        public string ErrorMessageKey { get; set; }

        /// <summary>
        /// Values of the template placeholders
        /// </summary>
        public Dictionary<string, string> Context { get; set; }
    }
}
