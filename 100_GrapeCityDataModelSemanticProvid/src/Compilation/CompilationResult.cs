/*
 * Gathers errors from compilation steps into one result whose success depends only on error
 * levels, and merges results by appending another result's errors to this one.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    public class CompilationResult
    {
        private readonly List<Error> _errors = new List<Error>();

        public CompilationResult()
        {
        }

        internal CompilationResult(Error error)
        {
            _errors.Add(error);
        }

        internal CompilationResult(IEnumerable<Error> errors)
        {
            _errors.AddRange(errors);
        }

        public IList<Error> Errors => _errors;
        /// <summary>
        /// True when no entry has level Error; entries with any other level don't fail it, and an
        /// empty list counts as success.
        /// </summary>
        public bool IsSuccessful => Errors.All(error => error.Level != ErrorLevel.Error);

        /// <summary>
        /// Changes this instance and returns it, so calls can chain; the argument's own list is
        /// left as it was.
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
}
