/*
 * Builds an exception message from four parts, one key=value pair per line: an optional text, an
 * error key, the base Data entries and a string Context map. Values that are not strings are
 * written with their own ToString or else as JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.Enterprise.Data.DatasetManager
{ 
    public class DatasetManagerException : Exception
    {
        public string ErrorMessageKey { get; set; }

        private string _message = null;
        private string _errorMsg = null;

        public Dictionary<string, string> Context { get; set; } = new Dictionary<string, string>();

        public DatasetManagerException() : base()
        {

        }

        public DatasetManagerException(string msg) : base(msg)
        {
            _errorMsg = msg;
        }

        public override string Message
        {
            get
            {
                // The message is built on first read and then cached, so changes to Data, Context
                // or ErrorMessageKey made after that read do not appear in it.
                if (this._message == null)
                {
                    StringBuilder builder = new StringBuilder();
                    if (!String.IsNullOrEmpty(_errorMsg))
                        builder.AppendLine(_errorMsg);
                                        
                    // This line is always written, even when ErrorMessageKey is null, which gives
                    // "ErrorMessageKey=".
                    builder.Append("ErrorMessageKey").Append("=").AppendLine(ErrorMessageKey);
                    foreach (var key in this.Data.Keys)
                    {
                        var value = this.Data[key];
                        builder.Append(key?.ToString()).Append("=").AppendLine(FormatValue(value));
                    }
                    if (this.Context != null)
                    {
                        foreach (var key in this.Context.Keys)
                        {
                            var value = this.Context[key];
                            builder.Append(key).Append("=").AppendLine(value);
                        }
                    }
                    this._message = builder.ToString();
                }
                return this._message;
            }
        }

        /// <summary>
        /// Caches the reflection lookup below for each runtime type, so each type is inspected
        /// once. ConcurrentDictionary lets this static cache be shared.
        /// </summary>
        static ConcurrentDictionary<Type, bool> overrideToStringMap = new ConcurrentDictionary<Type, bool>();
        private static string FormatValue(object value)
        {
            if (value == null)
                return "null";
            if (value == DBNull.Value)
                return "DBNull";
            bool overrideToString = overrideToStringMap.GetOrAdd(value.GetType(), type =>
            {
                // DeclaredOnly finds ToString only when the value's own type declares a public
                // parameterless one. An int gives "5", but a class that inherits an override
                // without declaring it is serialized with Json.NET instead.
                var toString = type.GetMethod("ToString", System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, Type.EmptyTypes, null);
                return toString != null;
            });
            if (overrideToString)
                return value.ToString();

            return JsonConvert.SerializeObject(value);
        }

    }

}
