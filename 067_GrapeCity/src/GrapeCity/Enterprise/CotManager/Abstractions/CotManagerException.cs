/*
 * Stores an integer error code and any extra key/value details in the exception's Data dictionary.
 * AddInfo chains further entries, and Message appends each entry, including _errorCode, as a
 * key=value line after the base message.
 */
using System;
using System.Text;

namespace GrapeCity.Enterprise.CotManager.Abstractions
{
    public class CotManagerException : Exception
    {
        public override string Message
        {
            get
            {
                var sb = new StringBuilder(base.Message).AppendLine();
                foreach (var item in this.Data.Keys)
                {
                    var v = this.Data[item];
                    sb.Append(item?.ToString()).Append("=").AppendLine(v?.ToString());
                }
                return sb.ToString();
            }
        }
        public int ErrorCode { get => (int)Data["_errorCode"]; }

        public CotManagerException(int errorCode, string message) : this(errorCode, message, null)
        {
        }

        public CotManagerException(int errorCode, string message, Exception innerException) : base(message, innerException)
        {
            Data.Add("_errorCode", errorCode);
        }

        public CotManagerException AddInfo(string key, object value)
        {
            // Data.Add throws on a duplicate key, so adding "_errorCode" or any key added before
            // fails.
            Data.Add(key, value);
            return this;
        }
    }
}
