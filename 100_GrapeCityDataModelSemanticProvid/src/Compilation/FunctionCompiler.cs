/*
 * Compiles a function-call expression by checking the call against a function descriptor,
 * compiling each argument through the manager, and building a result from the compiled arguments.
 * Compile checks the node's name and argument count, compiles the arguments against the entity
 * reached by the expression's path, type-checks them, then derives the return type, nullability
 * and aggregation. Most problems are appended to the caller's error list rather than thrown; a
 * null expression, a non-function node and a name mismatch throw instead. Subclasses can override
 * the check, compile and result steps.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    internal class FunctionCompiler : IFunctionCompiler
    {
        private readonly FunctionCompilerManager _functionCompilerManager;
        private readonly FunctionDescriptor _functionDescriptor;

        internal FunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor)
        {
            _functionCompilerManager = functionCompilerManager;
            _functionDescriptor = functionDescriptor;
        }

        /// <summary>
        /// An empty path keeps the caller's entity; otherwise the entity related by the last role
        /// in the path becomes the context, so a two-step path yields the entity reached by its
        /// second step.
        /// </summary>
        private static Entity GetNewContextEntity(Entity contextEntity, ExpressionPath path)
        {
            return (path.Count == 0) ? contextEntity : path[path.Count - 1].Role.RelatedEntity;
        }

        public ExpressionCompilationResult Compile(Expression expression, ExpressionCompilationContext context,
            IList<ExpressionError> compilationErrorList)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            FunctionNode functionNode = expression.Node as FunctionNode;
            if (functionNode == null)
            {
                throw new ArgumentException("Given expression should be a function expression.");
            }

            CheckFunctionNode(functionNode, compilationErrorList);

            // Arguments resolve against the entity the expression's path leads to, not the
            // original context entity.
            var agrumentCompilationResults = CompileAgruments(GetNewContextEntity(context.Entity, expression.Path), functionNode.Arguments, compilationErrorList);
            CheckArguments(functionNode.Arguments, agrumentCompilationResults, compilationErrorList);

            // The result is built even when errors were recorded, and it carries the shared error
            // list.
            return CreateResultDescriptor(agrumentCompilationResults, compilationErrorList);
        }

        protected virtual void CheckFunctionNode(FunctionNode functionNode, ICollection<ExpressionError> compilationErrorList)
        {
            if (functionNode.FunctionName != FunctionName)
            {
                throw new InvalidOperationException(string.Format("Function '{0}' expected, but '{1}' was given.", FunctionName, functionNode.FunctionName));
            }

            // One extra argument is tolerated when it is a Filter call: with two descriptors,
            // three arguments ending in Filter(...) add no error.
            if (functionNode.Arguments.Count != ArgumentDescriptors.Length)
            {
                if (functionNode.Arguments.Count == ArgumentDescriptors.Length + 1)
                {
                    var lastArg = functionNode.Arguments[functionNode.Arguments.Count - 1].Node as FunctionNode;
                    if (lastArg != null && lastArg.FunctionName == "Filter")
                        return;
                }
                compilationErrorList.Add(new ExpressionError(GrapeCity.DataModel.SemanticModeling.ErrorLevel.Error, functionNode.Expression,
                    GrapeCity.DataModel.SemanticModeling.ErrorMessages.WrongArgumentNumber, FunctionName, ArgumentDescriptors.Length, functionNode.Arguments.Count));
            }
        }

        protected virtual ExpressionCompilationResult[] CompileAgruments(Entity contextEntity, ArgumentCollection arguments,
            IList<ExpressionError> compilationErrorList)
        {
            // Sized to the actual argument count, including any extra Filter argument, so results
            // line up with arguments by index.
            ExpressionCompilationResult[] agrumentCompilationResults = new ExpressionCompilationResult[arguments.Count];

            for (int i = 0; i < arguments.Count; i++)
            {
                // Each argument gets a fresh context on the same entity, and every argument's
                // errors go into the one shared list.
                agrumentCompilationResults[i] = FunctionCompilerManager.Compile(arguments[i],
                    new ExpressionCompilationContext(contextEntity, false), compilationErrorList);
            }

            return agrumentCompilationResults;
        }

        protected virtual void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] agrumentCompilationResults,
            IList<ExpressionError> compilationErrorList)
        {
            // The loop stops at the shorter of descriptors and arguments, so an extra Filter
            // argument is compiled but never type-checked.
            for (int i = 0; i < ArgumentDescriptors.Length && i < arguments.Count; i++)
            {
                // Nullability checking is switched off here, so only the array and type rules
                // apply.
                CheckArgument(arguments[i], compilationErrorList, agrumentCompilationResults[i], ArgumentDescriptors[i], false);
            }
        }

        protected virtual ExpressionCompilationResult CreateResultDescriptor(ExpressionCompilationResult[] compiledArguments,
            IList<ExpressionError> compilationErrorList)
        {
            return new ExpressionCompilationResult(compilationErrorList, CalculateReturnType(compiledArguments),
                CalculateIsNullable(compiledArguments), false, CalculateIsAggregate(compiledArguments), false);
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

        /// <summary>
        /// Same test CheckFunctionNode uses to excuse the extra argument: true only for exactly one
        /// surplus argument that is a Filter call.
        /// </summary>
        protected bool CheckFilter(FunctionNode functionNode)
        {
            if (functionNode.Arguments.Count == ArgumentDescriptors.Length + 1)
            {
                var lastArg = functionNode.Arguments[functionNode.Arguments.Count - 1].Node as FunctionNode;
                if (lastArg != null && lastArg.FunctionName == "Filter")
                    return true;
            }
            return false;
        }

        protected static void CheckArgument(Expression argument, IList<ExpressionError> compilationErrorList,
            ExpressionCompilationResult testDescriptor, ArgumentDescriptor masterDescriptor, bool checkNullability)
        {
            // The null error is raised only when requested, the descriptor forbids null, and the
            // compiled argument may be null.
            if (checkNullability && !masterDescriptor.IsNullable && testDescriptor.IsNullable)
            {
                compilationErrorList.Add(new ExpressionError(GrapeCity.DataModel.SemanticModeling.ErrorLevel.Error, argument,
                    GrapeCity.DataModel.SemanticModeling.ErrorMessages.ArgumentCannotBeNull));
            }

            if (!masterDescriptor.IsArray && testDescriptor.IsArray)
                compilationErrorList.Add(new ExpressionError(GrapeCity.DataModel.SemanticModeling.ErrorLevel.Error, argument, GrapeCity.DataModel.SemanticModeling.ErrorMessages.ArgumentCannotBeArray));

            // Data types are compared as flags, so any shared bit counts as a match; an argument
            // of Unknown type is never reported here.
            if ((masterDescriptor.DataType & testDescriptor.DataType) == 0 && testDescriptor.DataType != DataType.Unknown)
            {
                compilationErrorList.Add(new ExpressionError(GrapeCity.DataModel.SemanticModeling.ErrorLevel.Error, argument,
                    GrapeCity.DataModel.SemanticModeling.ErrorMessages.WrongArgumentType, masterDescriptor.DataType));
            }
        }

        /// <summary>
        /// Nullable as soon as any argument is nullable; an empty array gives false.
        /// </summary>
        protected static bool CalculateIsNullable(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            for (int i = 0; i < agrumentCompilationResults.Length; i++)
            {
                if (agrumentCompilationResults[i].IsNullable)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The function's own descriptor flag wins; otherwise any aggregate argument makes the
        /// whole call aggregate.
        /// </summary>
        protected bool CalculateIsAggregate(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            if (_functionDescriptor.IsAggregate)
                return true;

            for (int i = 0; i < agrumentCompilationResults.Length; i++)
            {
                if (agrumentCompilationResults[i].IsAggregate)
                    return true;
            }
            return false;
        }

        protected virtual DataType CalculateReturnType(ExpressionCompilationResult[] agrumentCompilationResults)
        {
            // A declared return type combining several flags is narrowed to the type of a sole
            // argument; with zero or several arguments the declared type is returned unchanged.
            if ((IsDataTypeMultiple(ReturnDescriptor.DataType) && agrumentCompilationResults.Length == 1))
                return agrumentCompilationResults[0].DataType;
            return ReturnDescriptor.DataType;
        }

        protected static bool IsNumericOrNull(DataType dataType)
        {
            // Unknown is accepted alongside any type carrying the IsValueNumber flag.
            return (dataType == DataType.Unknown || (dataType & DataType.IsValueNumber) != 0);
        }

        private static bool IsDataTypeMultiple(DataType dataType)
        {
            // A data type is single when it is empty or exactly one of the flags up to 128.
            int value = (int)dataType;
            // value & (value - 1) clears the lowest set bit: 64 gives 0, so single; 96 gives 64,
            // so multiple; 256 or any negative value counts as multiple even with one bit set.
            bool isSingle = value == 0 || (value > 0 && value <= 128 && (value & (value - 1)) == 0);
            return !isSingle;
        }
    }
}
