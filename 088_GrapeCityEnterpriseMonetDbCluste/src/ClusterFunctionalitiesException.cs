/*
 * Defines an exception that carries a numeric error code and any number of key/value details in
 * Exception.Data, and writes all of them into its message.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Helpers;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities
{
    public class ClusterFunctionalitiesException : Exception
    {
        public override string Message
        {
            get
            {
                // Message is the base message followed by one key=value line per Data entry,
                // including _errorCode. For example, code 5, message "x" and AddInfo("a", 1) give
                // the lines "x", "_errorCode=5" and "a=1".
                StringBuilder msgBuilder = new StringBuilder(base.Message).AppendLine();

                foreach (object key in this.Data.Keys)
                {
                    object value = Data[key];
                    msgBuilder.Append(key?.ToString()).Append("=").AppendLine(FormatValue(value));
                }

                return msgBuilder.ToString();
            }
        }

        public int ErrorCode => (int)Data["_errorCode"]!;

        public ClusterFunctionalitiesException(int errorCode, string message, Exception? innerException = null) : base(message, innerException)
        {
            this.Data.Add("_errorCode", errorCode);
        }

        /// <summary>
        /// Returns this so calls can be chained. Data.Add throws if the key already exists, so
        /// "_errorCode" and repeated keys are rejected.
        /// </summary>
        public ClusterFunctionalitiesException AddInfo(string key, object? value)
        {
            Data.Add(key, value);
            return this;
        }

        private static string FormatValue(object? value)
        {
            if (value == null) return "null";
            if (value == DBNull.Value) return "DBNull";

            // Types that ConvertUtil.HasToString accepts are printed with ToString; all other
            // types are serialized to JSON.
            return ConvertUtil.HasToString(value.GetType()) ? value.ToString()! : JsonConvert.SerializeObject(value);
        }
    }
}
