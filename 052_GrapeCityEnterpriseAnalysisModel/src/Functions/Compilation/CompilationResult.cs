/*
 * Collects definition errors from one or more compilation steps and judges success by severity.
 * IsSuccessful is false only when some entry has ErrorLevel.Error, and entries at other levels
 * leave it true.
 */
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    public class CompilationResult
    {
        private readonly List<Query.Definition.Error> _errors = new List<Query.Definition.Error>();

        public CompilationResult()
        {
        }

        internal CompilationResult(Query.Definition.Error error)
        {
            _errors.Add(error);
        }

        internal CompilationResult(IEnumerable<Query.Definition.Error> errors)
        {
            _errors.AddRange(errors);
        }

        /// <summary>
        /// Returns the backing list itself, so adding through it changes this result.
        /// </summary>
        public IList<Query.Definition.Error> Errors
        {
            get { return _errors; }
        }

        public bool IsSuccessful
        {
            get
            {
                return !Errors.Any(error => error.Level == Query.Definition.ErrorLevel.Error);
            }
        }

        /// <summary>
        /// Appends the other result's errors to this instance and returns this so calls can chain,
        /// while the argument is left unchanged.
        /// </summary>
        public CompilationResult Join(CompilationResult result)
        {
            foreach (var error in result.Errors)
            {
                Errors.Add(error);
            }

            return this;
        }
    }

    public class ErrorCollection : List<Query.Definition.Error> { };
}
