/*
 * Carries a list of expression errors with an exception message, and keeps that list through
 * binary serialization. GetObjectData writes the error count under one key and each error under a
 * prefix key with its index appended. The protected constructor reads the count first and then
 * reads the same indexed keys back in order, so both sides depend on the key names in the nested
 * Serialization class. FormatCompilationErrorLog turns any list of errors into a text log with one
 * line per error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GrapeCity.DataModel.SemanticModeling;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    [Serializable]
    public class CompilationException : Exception
    {
        private readonly IList<ExpressionError> _compilationErrors;

        /// <summary>
        /// The list is stored by reference, not copied, so later changes the caller makes to it
        /// show through CompilationErrors.
        /// </summary>
        public CompilationException(string message, IList<ExpressionError> compilationErrors) : base(message)
        {
            _compilationErrors = compilationErrors;
        }

        public CompilationException()
        {
            _compilationErrors = new List<ExpressionError>();
        }

        protected CompilationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The count comes first because it sizes the list and bounds the loop; for example, a
            // count of 2 reads the keys "CompilationError0" and "CompilationError1".
            var errorSize = info.GetInt32(Serialization.CompilationErrorsSize);
            _compilationErrors = new List<ExpressionError>(errorSize);
            for (var i = 0; i < errorSize; i++)
            {
                _compilationErrors.Add((ExpressionError)info.GetValue(Serialization.CompilationError + i, typeof(ExpressionError)));
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The count is written before the items so the deserializing constructor knows how
            // many indexed keys to read back.
            info.AddValue(Serialization.CompilationErrorsSize, _compilationErrors.Count);
            var i = 0;
            foreach (var error in _compilationErrors)
            {
                info.AddValue(Serialization.CompilationError + i, error, typeof(ExpressionError));
                i++;
            }
        }

        public IList<ExpressionError> CompilationErrors => _compilationErrors;

        public static string FormatCompilationErrorLog(IList<ExpressionError> errors
        )
        {
            var textMsg = new System.Text.StringBuilder();
            foreach (var error in errors)
            {
                // Each error becomes a line of the form "Level: Message" ending in "\n"; an empty
                // list gives an empty string.
                textMsg.AppendFormat("{0}: {1}\n", error.Level, error.Message);
            }
            return textMsg.ToString();
        }

        /// <summary>
        /// The writer and the reader share these key names, so renaming one stops data written
        /// under the old name from being read.
        /// </summary>
        private static class Serialization
        {
            public const string CompilationErrorsSize = "CompilationErrorsSize";
            public const string CompilationError = "CompilationError";
        }
    }
}
