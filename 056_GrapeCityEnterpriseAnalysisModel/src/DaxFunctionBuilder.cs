/*
 * Each DAX function gets a builder derived from these base classes, and compiling a call takes two
 * steps. BuildArguments first compiles every argument through the build context, and Build then
 * turns the compiled arguments into the function's node. Helpers wrap payloads into nodes typed
 * with the builder's ReturnDataType, except table nodes. Operator builders add a mapped function
 * name. Context-changing builders derive a new build context and install a clone of a table
 * argument as its base table. Scalar builders check the argument count, compile the arguments, and
 * emit a function expression node with those arguments as children.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
#nullable enable
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal abstract class DaxFunctionBuilder : IDaxFunctionBuilder
    {
        public abstract string FunctionName { get; }

        public abstract DataType ReturnDataType { get; }

        public abstract CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter);

        /// <summary>
        /// Arguments are compiled in order through the same context, which is returned unchanged;
        /// overrides may return a different context for Build to use.
        /// </summary>
        public virtual (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            var argNodes = new List<CompileNode>();
            foreach (var c in arguments)
            {

                var childNode = buildContext.Build(c, bFilter);
                argNodes.Add(childNode);
            }
            return (argNodes, buildContext);
        }

        /// <summary>
        /// Expression and column nodes take the builder's ReturnDataType; the table overload below
        /// uses Unknown.
        /// </summary>
        protected CompileNode BuildNode(ExpressionItem expr)
        {
            return new CompileNode(expr, ReturnDataType);
        }

        protected CompileNode BuildNode(QueryColumn column)
        {
            return new CompileNode(column, ReturnDataType);
        }
        protected CompileNode BuildNode(QueryTable node)
        {
            return new CompileNode(node);
        }
        protected List<CompileNode> BuildNodeList(QueryTable node)
        {
            return new List<CompileNode> { BuildNode(node) };
        }

        protected List<CompileNode> BuildNodeList(ExpressionItem expr)
        {
            return new List<CompileNode> { BuildNode(expr) };

        }

        protected List<CompileNode> BuildNodeList(CompileNode nodeDesc)
        {
            return new List<CompileNode> { nodeDesc };

        }

        /// <summary>
        /// The single node goes first, followed by the others in their original order.
        /// </summary>
        protected List<CompileNode> BuildNodeList(CompileNode nodeDesc, IEnumerable<CompileNode> descList)
        {
            var l = new List<CompileNode> { nodeDesc };
            l.AddRange(descList);
            return l;

        }

        protected List<CompileNode> BuildNodeList(QueryTable node, IEnumerable<CompileNode> descList)
        {
            var l = new List<CompileNode> { BuildNode(node) };
            l.AddRange(descList);
            return l;
        }

        protected List<CompileNode> BuildNodeList(params CompileNode[] nodes)
        {
            var l = new List<CompileNode>();
            l.AddRange(nodes);
            return l;
        }
    }

    internal abstract class DaxOperatorFunctionBuilder : DaxFunctionBuilder, IDaxOperatorFunctionBuilder
    {

        /// <summary>
        /// Paired with the DAX-facing FunctionName; the value depends on the subclass.
        /// </summary>
        public abstract string MappedFunctionName { get; }
    }

    internal abstract class DaxChangeQueryContextFunctionBuilder : DaxFunctionBuilder
    {
        /// <summary>
        /// The three flags are passed straight to a new BuildContext derived from the given one.
        /// </summary>
        protected IBuildContext ChangeBuildContext(IBuildContext buildContext, bool bInheritBaseTable, bool transferFilterContext, bool transDimensionFilter)
        {
            return new BuildContext(buildContext, bInheritBaseTable, transferFilterContext, transDimensionFilter);
        }
        /// <summary>
        /// The argument is compiled with bFilter false and must produce a table node. The result of
        /// CalculatedTable.CloneTable on that table becomes the context's base table, so later
        /// arguments resolve against it. The returned node still wraps the table the argument
        /// produced.
        /// </summary>
        protected CompileNode BuildTableNode(IBuildContext buildContext, DaxExpressionItem expr)
        {
            var first = buildContext.Build(expr, false);
            if (first.QueryTable == null)
            {
                throw new InvalidOperationException($"The first argument is not a valid expression of Table in {FunctionName}");
            }
            var baseTable = CalculatedTable.CloneTable(first.QueryTable);
            buildContext.SetBaseTable(baseTable);
            return first;
        }
    }

    internal abstract class DaxScalarFunctionBuilder : DaxFunctionBuilder
    {
        /// <summary>
        /// Name the call is recognised by, while _queryFunctionName is the name written into the
        /// compiled expression; the one-argument constructor makes them equal.
        /// </summary>
        protected string _functionName;
        protected string _queryFunctionName;
        /// <summary>
        /// Zero or a negative value turns off the exact-count check in BeforeCheckArguments.
        /// </summary>
        protected abstract int ArgumentsCount { get; }


        public override string FunctionName { get => _functionName; }


        protected internal DaxScalarFunctionBuilder(string functionName, string queryFunction)
        {
            _functionName = functionName;
            _queryFunctionName = queryFunction;
        }

        protected internal DaxScalarFunctionBuilder(string functionName)
            : this(functionName, functionName)
        {
        }

        /// <summary>
        /// Checks the raw DAX arguments before any compilation; for example, with ArgumentsCount 2
        /// a three-argument call throws "takes 3 arguments".
        /// </summary>
        protected virtual void BeforeCheckArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            if (ArgumentsCount > 0 && arguments.Count != ArgumentsCount)
            {
                throw new InvalidOperationException($"No overload for function '{FunctionName}' takes {arguments.Count} arguments");
            }
        }
        /// <summary>
        /// Empty hook that runs after compilation, so overrides can inspect the compiled argument
        /// nodes.
        /// </summary>
        protected virtual void AfterCheckArguments(IBuildContext buildContext, IReadOnlyList<CompileNode> argNodes, bool bFilter)
        {
        }
        /// <summary>
        /// Order matters: raw arguments are validated before any compilation, and compiled nodes
        /// are checked only after the base class has built them all.
        /// </summary>
        public override (IReadOnlyList<CompileNode>, IBuildContext) BuildArguments(IBuildContext buildContext, IReadOnlyList<DaxExpressionItem> arguments, bool bFilter)
        {
            this.BeforeCheckArguments(buildContext, arguments, bFilter);
            var (a, b) = base.BuildArguments(buildContext, arguments, bFilter);
            AfterCheckArguments(buildContext, a, bFilter);
            return (a, b);
        }

        /// <summary>
        /// Emits a Function expression named by the query function name, with the compiled
        /// arguments as children in order and the builder's return type.
        /// </summary>
        public override CompileNode Build(IBuildContext buildContext, IReadOnlyList<CompileNode> arguments, bool bFilter)
        {
            var expr = new ExpressionItem(_queryFunctionName, ExpressionType.Function);
            var node = BuildNode(expr);
            node.AddChildren(arguments);
            node.DataType = ReturnDataType;
            return node;
        }
    }

}
