/*
 * Record of one executed action: action and model names, an argument dictionary created empty in
 * the constructor, and an optional elapsed time.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Logging
{
    public class ActionExecutionLogModel
    {
        public ActionExecutionLogModel()
        {
            Arguments = new Dictionary<string, object>();
        }

        public string ActionName { get; set; }

        public string ModelName { get; set; }

        public IDictionary<string, object> Arguments { get; set; }

        public long? ElapsedTime { get; set; }

        /// <summary>
        /// Returns this so calls can be chained; with the default Dictionary, adding a key that is
        /// already present throws ArgumentException.
        /// </summary>
        public ActionExecutionLogModel AddArgument(string key, object value)
        {
            Arguments.Add(key, value);

            return this;
        }
    }
}
