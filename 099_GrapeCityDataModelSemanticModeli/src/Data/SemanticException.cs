/*
 * Carries semantic-modeling failures as an exception that can hold a sequence of Error values and
 * related query text, and keeps both across binary serialization. GetObjectData writes each error
 * under an indexed key plus a count, and the protected constructor reads them back in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GrapeCity.DataModel.SemanticModeling.Data {
    [Serializable]
    public class SemanticException : Exception {
        private readonly IEnumerable<Error> _errors;
        private readonly string _innerQuery;

        public SemanticException() { }

        public SemanticException(string message) : base(message) { }

        public SemanticException(string message, Exception innerException) : base(message, innerException) { }

        public SemanticException(string message, IEnumerable<Error> errors) : base(message) {
            _errors = errors;
        }

        public SemanticException(string message, Exception innerException, string innerQuery) : base(message, innerException) {
            _innerQuery = innerQuery;
        }

        public SemanticException(string message, IEnumerable<Error> errors, string innerQuery) : base(message) {
            _errors = errors;
            _innerQuery = innerQuery;
        }

#pragma warning disable SYSLIB0051
        /// <summary>
        /// Rebuilds what GetObjectData wrote: the query text, then ErrorsCount entries read from
        /// keys Error0, Error1 and onward.
        /// </summary>
        protected SemanticException(SerializationInfo info, StreamingContext context) : base(info, context) {
            _innerQuery = info.GetString(Serializable.InnerQuery);
            int errorsCount = info.GetInt32(Serializable.ErrorsCount);
            List<Error> errors = new List<Error>(errorsCount);
            for (int i = 0; i < errorsCount; i++) {
                errors.Add((Error)info.GetValue(Serializable.Error + i, typeof(Error)));
            }
            _errors = errors;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue(Serializable.InnerQuery, _innerQuery);
            int errorsCount = 0;
            // A null error sequence is written as a count of zero, so after a round trip Errors is
            // an empty list rather than null.
            if (_errors is not null) {
                foreach (var error in _errors) {
                    // Each key is the prefix plus the running index, so the third error is stored
                    // as Error2; the count is written after the loop, so the sequence is
                    // enumerated once.
                    info.AddValue(Serializable.Error + errorsCount, error, typeof(Error));
                    errorsCount++;
                }
            }
            info.AddValue(Serializable.ErrorsCount, errorsCount);
        }
#pragma warning restore SYSLIB0051

        public IEnumerable<Error> Errors {
            get {
                return this._errors;
            }
        }

        public string InnerQuery {
            get {
                return this._innerQuery;
            }
        }

        public override string ToString() {
            string innerMsg = base.ToString();
            // Without query text the output matches the base exception; otherwise the query
            // follows on its own lines after an InnerQuery label.
            if (InnerQuery is null) {
                return innerMsg;
            }
            return innerMsg + Environment.NewLine + "InnerQuery: " + Environment.NewLine + InnerQuery;
        }

        /// <summary>
        /// Key names shared by the serializing and deserializing members; nameof makes each key
        /// equal its constant's name.
        /// </summary>
        private static class Serializable {
            public const string InnerQuery = nameof(InnerQuery);
            public const string ErrorsCount = nameof(ErrorsCount);
            public const string Error = nameof(Error);
        }
    }
}
