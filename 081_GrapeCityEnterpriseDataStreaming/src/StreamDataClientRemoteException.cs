using System;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.Streaming.Client
{
    /// <summary>
    /// Remote exception class
    /// </summary>
    public sealed class StreamDataClientRemoteException : Exception
    {
        /// <summary>
        /// Error code property
        /// </summary>
        public int ErrorCode { get; }
        /// <summary>
        /// Source property
        /// </summary>
        public object Source { get; }

        private string _message = string.Empty;

        /// <summary>
        /// Initializes a new instance of <see cref="StreamDataClientRemoteException"/>
        /// </summary>
        /// <param name="jsonMessage">JSON message</param>
        internal StreamDataClientRemoteException(string jsonMessage)
        {
            // The body must be a JSON object whose "errorCode" parses as an int. Otherwise this
            // constructor throws, and the remote error is never wrapped.
            var jObj = JObject.Parse(jsonMessage);
            ErrorCode = int.Parse(jObj["errorCode"].ToString());
            Source = jObj["source"]?.ToString();
            // Falls back to empty so the Message override never returns null.
            _message = jObj["message"]?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Message property
        /// </summary>
        public override string Message => _message;
    }
}
