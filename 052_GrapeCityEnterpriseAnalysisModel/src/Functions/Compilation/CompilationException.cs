/*
 * Carries the expression errors that made a compilation fail, and keeps that list through runtime
 * serialization, which otherwise stores only the base exception fields. GetObjectData writes a
 * count plus one indexed entry per error. The protected constructor reads those entries back in
 * the same order. FormatCompilationErrorLog turns any error list into a plain text log.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    [System.Serializable]
    public class CompilationException : System.Exception
    {
        private readonly IList<ExpressionError> _compilationErrors;

        public CompilationException(string message, IList<ExpressionError> compilationErrors)
            : base(message)
        {
            _compilationErrors = compilationErrors;
        }

        /// <summary>
        /// The parameterless form starts with an empty list, so CompilationErrors is not null when
        /// this constructor is used.
        /// </summary>
        public CompilationException()
        {
            _compilationErrors = new List<ExpressionError>();
        }

        protected CompilationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The count is read first because entries are keyed by position: with three errors the
            // keys are CompilationError0, CompilationError1 and CompilationError2.
            int errorsSize = info.GetInt32(Serialization.CompilationErrorsSize);

            _compilationErrors = new List<ExpressionError>(errorsSize);

            for (int i = 0; i < errorsSize; i++)
            {
                _compilationErrors.Add(
                    (ExpressionError)info.GetValue(Serialization.CompilationError + i, typeof(ExpressionError)));
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // The count must go under the same key that the deserializing constructor reads, or
            // the errors cannot be rebuilt.
            info.AddValue(Serialization.CompilationErrorsSize, _compilationErrors.Count);
            int index = 0;

            foreach (ExpressionError compilationError in _compilationErrors)
            {
                info.AddValue(
                    Serialization.CompilationError + index,
                    compilationError,
                    typeof(ExpressionError));

                index++;
            }
        }

        public IList<ExpressionError> CompilationErrors
        {
            get { return _compilationErrors; }
        }

        public static string FormatCompilationErrorLog(IList<ExpressionError> errors)
        {
            var result = new System.Text.StringBuilder();
            foreach (var error in errors)
            {
                // Each error becomes one line of the form Level: Message ending in a newline, so
                // an empty list gives an empty string.
                result.AppendFormat("{0}: {1}\n", error.Level, error.Message);
            }
            return result.ToString();
        }

        /// <summary>
        /// Both serialization paths share these key names, so changing one makes data written under
        /// the old name unreadable.
        /// </summary>
        static class Serialization
        {
            public const string CompilationErrorsSize = "CompilationErrorsSize";
            public const string CompilationError = "CompilationError";
        }
    }
}
