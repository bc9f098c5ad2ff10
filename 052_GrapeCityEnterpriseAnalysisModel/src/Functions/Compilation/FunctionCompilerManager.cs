/*
 * Keeps a registry of function compilers keyed by function name and compiles expression trees by
 * dispatching on node kind: attribute references, literals, parameter references, sort wrappers
 * and function calls. Each compile first walks the expression's relation path from the context
 * entity. That walk records path errors and notes whether a to-many step occurs where one is not
 * allowed, and the entity it reaches is added to the result's related entities. Function calls go
 * to the registered compiler, which calls back into Compile for its arguments, so errors from the
 * whole recursion collect in one list. Subclasses fill the registry through AddFunctionCompiler.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
	using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
	using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;



	public abstract class FunctionCompilerManager
	{

		/// <summary>
		/// Keys are function names compared by ordinary string equality, so lookups are
		/// case-sensitive.
		/// </summary>
		private readonly Hashtable _expressionCompilers = new Hashtable();

		protected FunctionCompilerManager()
		{ }

		public IEnumerable RegisteredFunctionNames
		{
			get { return _expressionCompilers.Keys; }
		}

		public ExpressionCompilationResult Compile(IEntity contextEntity, Expression expression)
		{
			// Public entry points start with a fresh error list and disallow one-to-many paths.
			return Compile(expression, new ExpressionCompilationContext(contextEntity, false));
		}

		public void AssertNoCompilationErrors(IEntity contextEntity, Expression expression)
		{
			var result = Compile(contextEntity, expression);
			AssertNoCompilationErrors(result);
		}

		public void AssertNoCompilationErrors(ExpressionCompilationResult expressionCompilationResult)
		{
			// Successful is read from the result, which holds the list that collected every nested
			// error.
			if (!expressionCompilationResult.Successful)
			{
				throw new CompilationException("There were errors during expression compilation.", expressionCompilationResult.CompilationErrors);
			}
		}

		internal ExpressionCompilationResult Compile(Expression expression, 
													ExpressionCompilationContext context)
		{
			var errors = new List<ExpressionError>();
			return Compile(expression, context, errors);
		}

		internal ExpressionCompilationResult Compile(Expression expression,
													ExpressionCompilationContext context,
													IList<ExpressionError> compilationErrorList)
		{
			var forbiddenOneToManyRoles = false;

			IEntity relatedEntity = CheckPath(expression, context, compilationErrorList, ref forbiddenOneToManyRoles);

			// A null entity here means the walk ended on no entity, for example a null context
			// entity with an empty path.
			if (relatedEntity == null)
				return new ExpressionCompilationResult(compilationErrorList);

			ExpressionCompilationResult result = null;

			var attributeReference = expression.Node as AttributeReferenceNode;
			if (attributeReference != null)
			{
				if (attributeReference.Attribute == null)
				{
					compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, expression,
																ErrorMessages.NullAttributeInAttributeReference));
					result = new ExpressionCompilationResult(compilationErrorList);
				}
				else
				{
					// A missing attribute is recorded, but a typed result is still built so that
					// callers can keep checking the enclosing expression.
					if (!relatedEntity.HasAttribute(attributeReference.Attribute))
					{
						compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, expression,
																ErrorMessages.AttributeReferenceDoesNotCorrespondToPath));
					}
					result = new ExpressionCompilationResult(compilationErrorList,
															attributeReference.Attribute.DataType,
															attributeReference.Attribute.Nullable,
															false);
				}
			}

			var literal = expression.Node as LiteralNode;
			if (literal != null)
			{
				if (expression.Path.Count != 0)
				{
					compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, expression,
															ErrorMessages.LiteralAndNullCannotHasPath));
				}
				// A literal counts as nullable only when its value is null.
				result = new ExpressionCompilationResult(   compilationErrorList, literal.DataType,
															literal.Value == null, literal.IsArray);
			}

			var parameterReference = expression.Node as ParameterReferenceNode;
			if ( parameterReference != null )
			{
				var param = parameterReference.Parameter;
				if ( param == null )
				{
					compilationErrorList.Add( new ExpressionError(
					                              ErrorLevel.Error, expression,
					                              ErrorMessages.NullParameterReference, parameterReference.ParameterName ) );
				}
				else if ( !InHierarchyFilter( expression ) )
				{
					compilationErrorList.Add( new ExpressionError(
					                              ErrorLevel.Error, expression,
					                              ErrorMessages.UnexpectedParameterReference, parameterReference.ParameterName ) );
				}
				// A missing parameter yields an Unidentified, non-nullable result, which
				// CheckArgument lets through without a further type error.
				result = new ExpressionCompilationResult(   compilationErrorList, param != null ? param.DataType : DataType.Unidentified,
				                                            param != null && param.Nullable, false);
			}

			var sortExpr = expression.Node as SortExpressionNode;
			if ( sortExpr != null )
			{
				// The inner expression is compiled in the same context and error list; the sort
				// node's own related entity is still added below.
				result = Compile( sortExpr.Expression, context, compilationErrorList );
			}

			var functionNode = expression.Node as FunctionNode;
			if (functionNode != null)
			{
				if (functionNode.FunctionName == null)
				{
					compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, expression,
																ErrorMessages.NullFunctionName));
					result = new ExpressionCompilationResult(compilationErrorList);
					// Null or empty names return immediately, skipping the one-to-many check and
					// the related-entity step.
					return result;
				}

				if (functionNode.FunctionName.Length == 0)
				{
					compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, expression,
																ErrorMessages.EmptyFunctionName));
					result = new ExpressionCompilationResult(compilationErrorList);
					return result;
				}

				// An unregistered name makes the Hashtable return null, which leads to
				// FunctionIsNotSupported.
				var functionCompiler = _expressionCompilers[functionNode.FunctionName] as IFunctionCompiler;
				if (functionCompiler == null)
				{
					compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, expression,
																ErrorMessages.FunctionIsNotSupported,
																functionNode.FunctionName));
					result = new ExpressionCompilationResult(compilationErrorList);
					return result;
				}

				result = functionCompiler.Compile(expression, context, compilationErrorList);
			}

			// A null result means no branch matched: the node is null or is of an unhandled kind.
			if (result == null)
			{
				if (expression.Node == null)
				{
					throw new NullReferenceException();
				}

				throw new NotSupportedException(String.Format("ExpressionNode of type '{0}' is not supported",
															expression.Node.GetType().Name));
			}

			// A to-many path is acceptable when the result is aggregate, such as an aggregate
			// function over the related rows. Otherwise it is an error.
			if (!result.IsAggregate && forbiddenOneToManyRoles)
			{
				compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, expression,
							ErrorMessages.OneToManyPathNotAllowedInCurrentContext));
			}

			result.RelatedEntities.Add(relatedEntity);

			return result;
		}

		private static bool InHierarchyFilter(Expression expression)
		{
			// Walks up the parent chain. At the first Hierarchy met, the answer is whether the
			// item just below it is that hierarchy's Filter. For example, a parameter inside a
			// function argument within Hierarchy.Filter climbs through nodes and expressions until
			// prev is the Filter expression, so the answer is true.
			var item = expression.ParentQueryItem;
			QueryItem prev = expression;
			while (item != null)
			{
				var hierarchy = item as Hierarchy;
				if (hierarchy != null)
					return hierarchy.Filter == prev;
				prev = item;
				item = GetParent(item);
			}

			return false;
		}

		private static QueryItem GetParent(QueryItem item)
		{
			// Other item kinds end the walk, which makes InHierarchyFilter return false.
			if (item is Expression) return ((Expression)item).ParentQueryItem;
			if (item is ExpressionNode) return ((ExpressionNode)item).ParentExpr;
			if (item is Grouping) return ((Grouping)item).Hierarchy;

			return null;
		}

		private IEntity CheckPath(Expression expression,
									ExpressionCompilationContext context,
									ICollection<ExpressionError> compilationErrorList,
									ref bool forbiddenOneToManyRoles)
		{
			IEntity e = context.Entity;
			foreach (IRelation r in expression.Path)
			{
				// Each relation must start where the previous one ended. A mismatch is recorded
				// but the walk continues from the relation's target; for example, context A with
				// path [A->B, C->D] records one error and returns D.
				if (r.SourceEntity != e)
				{
					compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, expression,
																ErrorMessages.InconsistentPath));
				}

				if (!context.AllowOneToMany)
				{
					if (r.TargetCardinality == Cardinality.Many || r.TargetCardinality == Cardinality.OneToMany)
					{
						forbiddenOneToManyRoles = true;
					}
				}

				e = r.TargetEntity;
			}

			return e;
		}

		protected void AddFunctionCompiler(IFunctionCompiler functionCompiler)
		{
			if (functionCompiler == null)
			{
				throw new ArgumentNullException("functionCompiler");
			}

			// Hashtable.Add throws when a compiler with the same function name is already
			// registered.
			_expressionCompilers.Add(functionCompiler.FunctionName, functionCompiler);
		}
	}
}
