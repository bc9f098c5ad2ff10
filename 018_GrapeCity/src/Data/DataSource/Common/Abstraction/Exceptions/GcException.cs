/*
 * An exception built from an error code: the code's category and message, looked up with
 * GetExtension, go into the Data dictionary, and the message also becomes the exception's Message.
 * AddInfo attaches further named values and returns the same instance so calls can be chained.
 * ToString prints each Data entry except the stored message, then the base text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace GrapeCity.Data.DataSource.Common.Abstraction.Exceptions
{
    public class GcException : Exception
    {
        private readonly string _message;

        public GcErrorCode ErrorCode { get; }
        public List<GcError> GcErrors = null;
        public override string Message
        {
            get
            {
                // An empty lookup message falls back to the base Message.
                if (!string.IsNullOrEmpty(_message))
                {
                    return _message;
                }

                return base.Message;
            }
        }

        public GcException AddInfo(string name, object serializableData)
        {
            // Null is stored as an empty string, so ToString can call ToString on values added
            // here.
            this.Data[name] = serializableData ?? string.Empty;
            return this;
        }

        public GcException(GcErrorCode errCode, List<GcError> errors = null)
        {
            ErrorCode = errCode;
            this.Data["_gcErrorCode"] = errCode;

            var (category, message) = errCode.GetExtension();
            this.Data["_gcErrorCategory"] = category;
            this.Data["_gcErrorMessage"] = message ?? string.Empty;
            _message = message ?? string.Empty;
            GcErrors = errors;
        }

        public GcException(GcErrorCode errCode, Exception innerException) : base("", innerException)
        {
            ErrorCode = errCode;
            this.Data["_gcErrorCode"] = errCode;

            var (category, message) = errCode.GetExtension();
            this.Data["_gcErrorCategory"] = category;
            this.Data["_gcErrorMessage"] = message ?? string.Empty;
            _message = message ?? string.Empty;
        }

        /// <summary>
        /// Only base state is restored, so ErrorCode and GcErrors stay unset and Message uses the
        /// base text.
        /// </summary>
        protected GcException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        public override string ToString()
        {
            StringBuilder content = new StringBuilder();
            foreach (string item in this.Data.Keys)
            {
                // Skipped because base.ToString already shows Message.
                if (item != "_gcErrorMessage")
                    content.Append(item + "=" + this.Data[item].ToString() + ";\r\n");
            }
            return "Meta:" + content.ToString() + " \r\n" + base.ToString();
        }
    }
}
