/*
 * Describes the outcome of compiling one expression: its data type, its nullable, array and
 * aggregate flags, a grouping hint, its error list and a set of related entities. Each shorter
 * constructor passes a default to the next one down until the six-argument constructor sets every
 * field. The defaults are an unknown type, nullable, not an array, not an aggregate and grouping
 * not discouraged. Success means the error list is empty, so any added error fails the result,
 * whatever its level.
 */
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    public sealed class ExpressionCompilationResult
    {
        private readonly DataType _dataType;
        private readonly bool _isNullable;
        private readonly bool _isArray;
        private readonly bool _isAggregate;
        private readonly bool _discourageGrouping;
        private readonly IList<ExpressionError> _compilationErrors;
        /// <summary>
        /// Starts empty and is handed out as the live set, so callers fill it after construction
        /// through RelatedEntities.
        /// </summary>
        private readonly HashSet<Entity> _relatedEntities = new HashSet<Entity>();

        internal ExpressionCompilationResult(IList<ExpressionError> compilationErrorList)
            : this(compilationErrorList, DataType.Unknown)
        {
        }

        /// <summary>
        /// For example, passing only errors and a type gives nullable true, array false, aggregate
        /// false and discourageGrouping false.
        /// </summary>
        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList, DataType dataType)
            : this(compilationErrorList, dataType, true, false)
        {
        }

        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList, DataType dataType,
            bool isNullable, bool isArray)
            :
            this(compilationErrorList, dataType, isNullable, isArray, false)
        {
        }

        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList, DataType dataType,
            bool isNullable,
            bool isArray, bool isAggregate)
            : this(compilationErrorList, dataType, isNullable, isArray, isAggregate, false)
        {

        }

        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList, DataType dataType,
            bool isNullable,
            bool isArray, bool isAggregate, bool discourageGrouping)
        {
            _dataType = dataType;
            _isNullable = isNullable;
            _isArray = isArray;
            _isAggregate = isAggregate;
            _discourageGrouping = discourageGrouping;
            // The list is kept by reference, so entries added here and entries the caller adds to
            // the same list both show up in CompilationErrors.
            _compilationErrors = compilationErrorList;
        }


        public DataType DataType => _dataType;

        public bool IsNullable => _isNullable;

        public bool IsArray => _isArray;

        public bool IsAggregate => _isAggregate;

        public bool DiscourageGrouping => _discourageGrouping;

        public IList<ExpressionError> CompilationErrors => _compilationErrors;

        /// <summary>
        /// Unlike CompilationResult.IsSuccessful, which ignores levels other than Error, this fails
        /// when the list has any entry at all.
        /// </summary>
        public bool Successful => _compilationErrors.Count == 0;

        public HashSet<Entity> RelatedEntities => _relatedEntities;

        /// <summary>
        /// Appends to the shared list, so Successful turns false after the first call.
        /// </summary>
        internal void AddCompilationError(ExpressionError error)
        {
            _compilationErrors.Add(error);
        }
    }
}
