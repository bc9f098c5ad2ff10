/*
 * Compiles one function-call expression against the descriptor of a single function. It checks the
 * node's name and argument count, then adjusts literal argument types to the types the descriptor
 * expects, compiles every argument through the shared manager (which recurses into nested
 * expressions), and checks each compiled argument against its descriptor. The result's type,
 * nullability and aggregate flag are derived from the compiled arguments. Most problems are added
 * to the caller's error list so compilation can continue; only a wrong node kind or a mismatched
 * function name throws. Subclasses can replace any of the virtual steps.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    internal class FunctionCompiler : IFunctionCompiler
    {
        private readonly FunctionCompilerManager _functionCompilerManager;
        private readonly FunctionDescriptor _functionDescriptor;

        internal FunctionCompiler(FunctionCompilerManager functionCompilerManager,
                                FunctionDescriptor functionDescriptor)
        {
            _functionCompilerManager = functionCompilerManager;
            _functionDescriptor = functionDescriptor;
        }


        /// <summary>
        /// Arguments are compiled relative to the entity at the end of the function's own path. For
        /// example, a path A-&gt;B, B-&gt;C gives C, while an empty path keeps the caller's context
        /// entity.
        /// </summary>
        private IEntity GetNewContextEntity(IEntity contextEntity, ExpressionPath path)
        {
            if ( path.Count == 0 )
                return contextEntity;
            else 
                return path[ path.Count - 1 ].TargetEntity;

        }
        #region IFunctionCompiler Members

        public ExpressionCompilationResult Compile(Expression expression,
                                                    ExpressionCompilationContext context,
                                                    IList<ExpressionError> compilationErrorList)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");

            var functionNode = expression.Node as FunctionNode;

            if (functionNode == null)
                throw new ArgumentException("Given expression should be a function expression.");

            CheckFunctionNode(functionNode, compilationErrorList);
            // Literal types are adjusted before compiling the arguments because the manager builds
            // a literal's result from its DataType, so the compiled result reflects the adjusted
            // type.
            EvaluateLiteralArgumentsDataType(functionNode.Arguments);
            var compiledArguments = CompileAgruments(GetNewContextEntity(context.Entity,expression.Path),functionNode.Arguments, compilationErrorList);
            CheckArguments(functionNode.Arguments, compiledArguments, compilationErrorList);

            return CreateResultDescriptor(compiledArguments, compilationErrorList);
        }

        #endregion

        protected virtual void CheckFunctionNode(FunctionNode functionNode, ICollection<ExpressionError> compilationErrorList)
        {
            if ( functionNode.FunctionName != FunctionName )
            {
                // The manager picks compilers by function name, so a mismatch here is an internal
                // dispatch error rather than a user error; it is thrown instead of recorded.
                throw new InvalidOperationException(string.Format("Function '{0}' expected, but '{1}' was given.",FunctionName,functionNode.FunctionName));
            }

            if ( functionNode.Arguments.Count != ArgumentDescriptors.Length )
            {
                // One extra trailing argument is tolerated when it is a call to Filter. For
                // example, with 2 descriptors, 3 arguments ending in Filter(...) pass, while 3
                // arguments ending in anything else record WrongArgumentNumber (expected 2, given
                // 3).
                if ( functionNode.Arguments.Count == ArgumentDescriptors.Length + 1 &&
                     functionNode.Arguments[ functionNode.Arguments.Count - 1 ].Node is FunctionNode functionNodeFilter &&
                     functionNodeFilter.FunctionName == "Filter" )
                {
                }
                else
                {
                    compilationErrorList.Add( new ExpressionError(
                        ErrorLevel.Error, functionNode.ParentExpr,
                        ErrorMessages.WrongArgumentNumber,
                        FunctionName, ArgumentDescriptors.Length, functionNode.Arguments.Count ) );
                }
            }
        }

        protected virtual ExpressionCompilationResult[] CompileAgruments(IEntity contextEntity, ArgumentCollection arguments, IList<ExpressionError> compilationErrorList)
        {
            // The result array is index-aligned with the arguments, including a trailing Filter
            // argument that has no descriptor.
            var compiledArguments = new ExpressionCompilationResult[ arguments.Count ];

            for ( var i = 0; i < arguments.Count; i++ )
            {
                // Each argument gets a fresh context with one-to-many paths disallowed. The
                // manager therefore flags a to-many path inside an argument unless that argument's
                // own result is aggregate.
                compiledArguments[i] = FunctionCompilerManager.Compile(arguments[i], 
                                                                    new ExpressionCompilationContext(contextEntity, false), 
                                                                    compilationErrorList);
            }
            return compiledArguments;
        }

        protected virtual void EvaluateLiteralArgumentsDataType(ArgumentCollection arguments)
        {
            // The bound is the smaller of the two counts, so missing arguments and an extra Filter
            // argument are skipped.
            for ( var i = 0; i < ArgumentDescriptors.Length && i < arguments.Count; i++ )
            {
                var masterDescriptor = ArgumentDescriptors[ i ];
                var argument = arguments[ i ];
                var literalNode = argument.Node as LiteralNode;

                // DataType is combined as bit flags. When the literal's type has any flag outside
                // the descriptor's type, it is replaced by the descriptor's type; a literal whose
                // type is already a subset is left alone.
                if ( literalNode?.DataType != null && !((literalNode.DataType & masterDescriptor.DataType) == literalNode.DataType) )
                {
                    literalNode.DataType = masterDescriptor.DataType;
                }
            }
        }

        protected virtual void CheckArguments(  ArgumentCollection arguments,
                                                ExpressionCompilationResult[] agrumentCompilationResults,
                                                IList<ExpressionError> compilationErrorList)
        {
            for ( var i = 0; i < ArgumentDescriptors.Length && i < arguments.Count; i++ )
            {
                // Nullability is not checked here (false), so nullable arguments are accepted.
                // Arguments beyond the descriptor count are not checked.
                CheckArgument(  arguments[ i ], compilationErrorList,
                                agrumentCompilationResults[ i ], ArgumentDescriptors[ i ], false );
            }
        }

        protected virtual ExpressionCompilationResult CreateResultDescriptor(   ExpressionCompilationResult[] compiledArguments,
                                                                                IList<ExpressionError> compilationErrorList)
        {
            // The result carries the shared error list, so its success reflects every error
            // recorded so far, including those from nested arguments.
            return new ExpressionCompilationResult(compilationErrorList,
                                                    CalculateReturnType(compiledArguments),
                                                    CalculateIsNullable(compiledArguments),
                                                    false,
                                                    CalculateIsAggregate(compiledArguments),false);
        }

        public virtual string FunctionName
        {
            get { return _functionDescriptor.FunctionName; }
        }

        protected ArgumentDescriptor ReturnDescriptor
        {
            get { return _functionDescriptor.ReturnDescriptor; }
        }

        protected ArgumentDescriptor[] ArgumentDescriptors
        {
            get { return _functionDescriptor.ArgumentDescriptors; }
        }

        protected FunctionCompilerManager FunctionCompilerManager
        {
            get { return _functionCompilerManager; }
        }

		protected bool CheckFilter(FunctionNode functionNode)
		{
			// This is the same trailing-Filter test that CheckFunctionNode uses to accept one
			// extra argument.
			if (functionNode.Arguments.Count == ArgumentDescriptors.Length + 1 && 
				functionNode.Arguments[functionNode.Arguments.Count - 1].Node is FunctionNode functionNodeFilter && 
				functionNodeFilter.FunctionName == "Filter")
			{
				return true;
			}
			
			return false;
		}
        

		protected static void CheckArgument(Expression argument, IList<ExpressionError> compilationErrorList,
                                            ExpressionCompilationResult testDescriptor, ArgumentDescriptor masterDescriptor, bool checkNullability)
        {
            if ( checkNullability )
            {
                if ( !masterDescriptor.IsNullable && testDescriptor.IsNullable )
                {
                    compilationErrorList.Add(new ExpressionError(
                                                    ErrorLevel.Error, argument,
                                                    ErrorMessages.ArgumentCannotBeNull));
                }
            }

            // An array result is only allowed where the descriptor itself accepts arrays.
            if ( !masterDescriptor.IsArray && testDescriptor.IsArray )
            {
                compilationErrorList.Add(   new ExpressionError(ErrorLevel.Error, argument,
                                                                ErrorMessages.ArgumentCannotBeArray));
            }

            // A type error is raised only when the argument shares no flag with the expected type.
            // An argument whose type is Unidentified is let through, so an argument whose type
            // could not be determined gets no extra type error.
            if ( ( masterDescriptor.DataType & testDescriptor.DataType ) == 0 && testDescriptor.DataType != DataType.Unidentified )
            {
                compilationErrorList.Add(   new ExpressionError(ErrorLevel.Error, argument,
                                                                ErrorMessages.WrongArgumentType,
                                                                masterDescriptor.DataType ) );
            }
        }


        protected static bool CalculateIsNullable(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            // The call is nullable as soon as any argument is nullable. With zero arguments it is
            // not nullable.
            for (int index = 0; index < agrumentCompilationResults.Length; index++)
            {
                if (agrumentCompilationResults[index].IsNullable)
                    return true;
            }
            return false;

        }

        protected bool CalculateIsAggregate(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            // Aggregation propagates upward: a call is aggregate if the function itself is, or if
            // any argument is. This lets the manager accept a one-to-many path around a wrapped
            // aggregate.
            if (_functionDescriptor.IsAggregate)
            {
                return true;
            }
            else
            {
                for (int index = 0; index < agrumentCompilationResults.Length; index++)
                {
                    if (agrumentCompilationResults[index].IsAggregate)
                        return true;
                }
                return false;
            }
        }

        protected virtual DataType CalculateReturnType(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            // A descriptor type that combines several flags is narrowed to the argument's type
            // when there is exactly one argument. For example, a return type spanning several
            // numeric flags with one Integer argument yields Integer; with two arguments the
            // combined type is returned unchanged.
            if (IsDataTypeMultiple(ReturnDescriptor.DataType) && agrumentCompilationResults.Length == 1)
                return agrumentCompilationResults[0].DataType;
            else
                return ReturnDescriptor.DataType;
        }

        protected static bool IsNumericOrNull(DataType dataType)
        {
            // True when the type is Unidentified or shares at least one flag with Number.
            return dataType == DataType.Unidentified || ((dataType & DataType.Number) != DataType.Unidentified);
        }

        private static bool IsDataTypeMultiple(DataType dataType)
        {
            // The listed values count as single types. Any other value, such as a combination of
            // flags, counts as multiple.
            switch (dataType)
            {
                case DataType.Unidentified:
                case DataType.Number:
                case DataType.Integer:
                case DataType.Float:
                case DataType.Decimal:
                case DataType.String:
                case DataType.Time:
                case DataType.DateTime:
                case DataType.Boolean:
                case DataType.Bytes:
                case DataType.Date:
                case DataType.Guid:
                    return false;
                default:
                    return true;
            }
        }
    }
}
