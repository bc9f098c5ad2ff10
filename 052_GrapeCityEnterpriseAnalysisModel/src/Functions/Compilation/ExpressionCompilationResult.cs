/*
 * Describes the outcome of compiling one expression: its data type, the nullable, array,
 * aggregate, window-function and discourage-grouping flags, the errors found and the related
 * entities. The constructors chain down to the six-argument one, filling in Unknown type, nullable
 * true and every other flag false. Only the seven-argument form sets IsWindowFunction. The scalar
 * fields are fixed after construction, while the error list and entity set stay mutable.
 */
using System.Collections.Generic;

using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    public sealed class ExpressionCompilationResult
    {
        private readonly DataType _dataType;
        private readonly bool _isNullable;
        private readonly bool _isArray;
        private readonly bool _isAggregate;
        private readonly bool _isWindowFunction;
        private readonly bool _discourageGrouping;
        private readonly IList<ExpressionError> _compilationErrors;

        /// <summary>
        /// This error-only form gives type Unknown, nullable, not array and not aggregate.
        /// </summary>
        internal ExpressionCompilationResult(IList<ExpressionError> compilationErrorList)
			: this(compilationErrorList, DataType.Unknown)
		{
		}

        /// <summary>
        /// When only the type is given, the value is nullable and not an array.
        /// </summary>
        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList, DataType dataType)
            : this(compilationErrorList, dataType, true, false)
        {
        }

        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList,
            DataType dataType, bool isNullable, bool isArray)
            : this(compilationErrorList, dataType, isNullable, isArray, false)
        {
        }

        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList,
            DataType dataType, bool isNullable, bool isArray, bool isAggregate)
            : this(compilationErrorList, dataType, isNullable, isArray, isAggregate, false)
        {
        }

        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList,
            DataType dataType, bool isNullable, bool isArray, bool isAggregate, bool discourageGrouping)
        {
            _dataType = dataType;
            _isNullable = isNullable;
            _isArray = isArray;
            _isAggregate = isAggregate;
            _discourageGrouping = discourageGrouping;
            // The caller's list is kept by reference, not copied, so AddCompilationError and later
            // changes through the caller's reference affect the same list.
            _compilationErrors = compilationErrorList;
        }

        public ExpressionCompilationResult(IList<ExpressionError> compilationErrorList,
            DataType dataType, bool isNullable, bool isArray, bool isAggregate, bool discourageGrouping, bool isWindowFunction)
            : this(compilationErrorList, dataType, isNullable, isArray, isAggregate, discourageGrouping)
        {
            // This is set after the chained call because the six-argument constructor has no such
            // parameter and leaves the flag false.
            _isWindowFunction = isWindowFunction;
        }

        /// <summary>
        /// Every constructor leaves this set empty. Callers fill it through RelatedEntities, and
        /// the set ignores an entity already present.
        /// </summary>
        private readonly HashSet<IEntity> _relatedEntities = new HashSet<IEntity>();

        public DataType DataType
        {
            get { return _dataType; }
        }

        public bool IsNullable
        {
            get { return _isNullable; }
        }

        public bool IsArray
        {
            get { return _isArray; }
        }

        public bool IsAggregate
        {
            get { return _isAggregate; }
        }

        public bool DiscourageGrouping
        {
            get { return _discourageGrouping; }
        }

        public IList<ExpressionError> CompilationErrors
        {
            get { return _compilationErrors; }
        }

        public bool Successful
        {
            // Any entry counts as failure whatever its Level, unlike
            // CompilationResult.IsSuccessful, which fails only on ErrorLevel.Error.
            get { return _compilationErrors.Count == 0; }
        }

        public HashSet<IEntity> RelatedEntities
        {
            get { return _relatedEntities; }
        }

        public bool IsWindowFunction
        {
            get { return _isWindowFunction; }
        }

        /// <summary>
        /// Appends to the list passed at construction, after which Successful returns false.
        /// </summary>
        internal void AddCompilationError(ExpressionError error)
        {
            _compilationErrors.Add(error);
        }
    }
}
