/*
 * Holds the result shapes of a parsed DAX query and builds them from an ANTLR parse tree.
 * DaxStatementVisitor walks the statement-level rules (evaluate, define, var, return, order by,
 * start at, window) and hands every embedded expression to one DaxExpressionVisitor, which it
 * either creates itself or receives from the caller. A query becomes a DaxQueryStatement whose
 * table expression carries the DEFINE block. Variable and measure definitions sit in dictionaries
 * keyed case-insensitively by name, so names differing only in case collide and the second
 * insertion fails. Missing keywords or bodies raise InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
    /// <summary>
    /// TableExpression is always set by VisitEvaluate_expression, while OrderByOptional and
    /// StartAtOptional stay null when the query has no such clause.
    /// </summary>
    public class DaxQueryStatement
    {
        public DaxExpressionItem TableExpression { get; set; }
        public DaxOrderByOptional OrderByOptional { get; set; }
        public DaxStartAtOptional StartAtOptional { get; set; }
    }

    public class DaxDefineStements
    {
        /// <summary>
        /// Both collections start empty rather than null, so the visitor adds to them directly.
        /// </summary>
        public DaxVarDefineStatements VarDefineStatements { get; internal set; } = new DaxVarDefineStatements();
        public DaxMeasureDefineStatements MeasureDefineStatements { get; internal set; }=new DaxMeasureDefineStatements();
    }

    public class DaxOrderByOptional
    {
        public DaxExpressionItem OrderByExpression { get; set; }
    }

    public class DaxStartAtOptional
    {
        public DaxExpressionItem StartAtExpression { get; internal set; }
    }

    public class DaxVarDefineStatement
    {
        public string Name { get; internal set; }
        public DaxExpressionItem Expression { get; internal set; }

     }

    /// <summary>
    /// Equals uses culture-aware case-insensitive comparison, and GetHashCode hashes the
    /// upper-cased text. As a result, "Total" and "TOTAL" produce the same hash and compare equal.
    /// </summary>
    internal class StringIgnoreCaseCompare : IEqualityComparer<string> {
        public bool Equals(string x, string y)
        {
            return string.Compare(x, y,true) == 0;
        }

        public int GetHashCode(string obj)
        {
            return obj.ToUpper().GetHashCode();
        }
    }

    /// <summary>
    /// Maps each variable name to its definition. Calling Add with a name already present in any
    /// casing throws ArgumentException.
    /// </summary>
    public class DaxVarDefineStatements : Dictionary<string, DaxVarDefineStatement>
    {
        public DaxVarDefineStatements() : base(new StringIgnoreCaseCompare())
        {
        }
    }

    /// <summary>
    /// Adds no members; the separate type lets VisitDefine_statements tell measures from variables
    /// by type.
    /// </summary>
    public class DaxMeasureDefineStatement : DaxVarDefineStatement
    {
        
    }
    
    public class DaxMeasureDefineStatements : Dictionary<string, DaxMeasureDefineStatement>
    {
        public DaxMeasureDefineStatements():base(new StringIgnoreCaseCompare())
        {
        }
    }
    public class DaxStatementVisitor : DAXBaseVisitor<object>
    {
        private DaxExpressionVisitor _expressionVisitor;

        /// <summary>
        /// Creates the expression visitor once, giving it this instance; every expression met by
        /// this visitor is routed through it.
        /// </summary>
        public DaxStatementVisitor()
        {
            _expressionVisitor = new DaxExpressionVisitor(this, true);
        }

        /// <summary>
        /// Lets a caller share an existing expression visitor instead of creating a new one.
        /// </summary>
        public DaxStatementVisitor(DaxExpressionVisitor exprVst)
        {
            _expressionVisitor = exprVst;
        }

        public override object VisitDaxquery([NotNull] DAXParser.DaxqueryContext context)
        {
            return VisitEvaluate_expression(context.evaluate_expression());
        }

        public override object VisitEvaluate_expression([NotNull] DAXParser.Evaluate_expressionContext context)
        {
            DaxQueryStatement statement = new DaxQueryStatement();
            // Both the EVALUATE keyword and its expression are required; if either is missing, the
            // method throws before building anything.
            if (context.K_EVALUATE() == null || context.expression() == null)
            {
                throw new InvalidOperationException("invalid Evaluate Expression");
            }

            statement.TableExpression = _expressionVisitor.VisitExpression(context.expression());
            

            // Runs after the table expression is visited because the DEFINE block is stored on
            // that expression item, not on the statement.
            if (context.define_statements()!=null)
            {
                statement.TableExpression.DefineStatements = (DaxDefineStements)VisitDefine_statements(context.define_statements());
            }

            if (context.orderByOptional()!=null)
            {
                statement.OrderByOptional = (DaxOrderByOptional)VisitOrderByOptional(context.orderByOptional());
            }

            if (context.startAtOptional() != null)
            {
                statement.StartAtOptional = (DaxStartAtOptional)VisitStartAtOptional(context.startAtOptional());
            }

            return statement;
        }

        public override object VisitDefine_statements([NotNull] DAXParser.Define_statementsContext context)
        {
            if (context.K_DEFINE() == null)
            {
                throw new InvalidOperationException("Missing keyword: define.");
            }
            
            DaxDefineStements defineStements = new DaxDefineStements();
            foreach (var f in context.define_statement())
            {
                var temp = VisitDefine_statement(f);
                // The measure test comes first because DaxMeasureDefineStatement derives from
                // DaxVarDefineStatement; testing the base type first would file measures as
                // variables.
                if (temp is DaxMeasureDefineStatement tt2)
                {
                     defineStements.MeasureDefineStatements.Add(tt2.Name,tt2);
                }
                else if(temp is DaxVarDefineStatement tt)
                {
                    // Dictionary.Add rejects a repeated name, so defining VAR x and then VAR X
                    // fails with ArgumentException.
                    defineStements.VarDefineStatements.Add(tt.Name, tt);
                }
            }

            // A DEFINE keyword that yields no definitions is rejected rather than returning empty
            // collections.
            if (defineStements.VarDefineStatements.Count == 0&&defineStements.MeasureDefineStatements.Count==0)
            {
                throw new InvalidOperationException("Missing Variable or Measure define in a define statement.");
            }
            return defineStements;
        }

        public override object VisitDefine_statement([NotNull] DAXParser.Define_statementContext context)
        {
            // Only var definitions are accepted; any other define form throws.
            if (context.var_define_statement() != null)
            {
                return VisitVar_define_statement(context.var_define_statement());
            }
            else
            {
                throw new InvalidOperationException("Invalid object define statement.");
            }
        }

        public override object VisitVar_define_statement([NotNull] DAXParser.Var_define_statementContext context)
        {
            if (context.K_VAR() == null)
            {
                throw new InvalidOperationException("Missing Var keyword in variable define statement.");
            }
            // Name is the raw source text of the variable name with no trimming or case change;
            // lookups stay case-insensitive through the dictionary comparer.
            var varDefine=new DaxVarDefineStatement
            {
                Name=context.variable_name().GetText(),
                Expression= _expressionVisitor.VisitExpression(context.expression())
            };
            
            return varDefine;
        }

        public override object VisitReturn_expression([NotNull] DAXParser.Return_expressionContext context)
        {
            if (context.expression() == null)
            {
                throw new InvalidOperationException("Missing expression body in return expression.");
            }

            // The body is visited before the VAR lines so each variable's expression can point to
            // it as Parent. The loop writes into item.DefineStatements, so the returned item must
            // already have that property set.
            DaxExpressionItem item = _expressionVisitor.VisitExpression(context.expression());
            
            foreach (var f in context.var_define_statement())
            {
                var varDefine = (DaxVarDefineStatement) VisitVar_define_statement(f);
                varDefine.Expression.Parent = item;
                item.DefineStatements.VarDefineStatements.Add(varDefine.Name, varDefine);
            }

            return item;
        }

        public override object VisitOrderByOptional([NotNull] DAXParser.OrderByOptionalContext context)
        {
            // Passes the whole clause context to the expression visitor, which builds the inner
            // expression; VisitStartAtOptional works the same way.
            return new DaxOrderByOptional
            {
                OrderByExpression = _expressionVisitor.VisitOrderByOptional(context)
            };
        }

        public override object VisitStartAtOptional([NotNull] DAXParser.StartAtOptionalContext context)
        {
            return new DaxStartAtOptional
            {
                StartAtExpression = _expressionVisitor.VisitStartAtOptional(context)
            };
        }

        public override object VisitWindow_expression([NotNull] DAXParser.Window_expressionContext context)
        {
            // Rejects a window context that has no expression before delegating, so the expression
            // visitor never receives that case through this path.
            if (context.expression()==null){
                throw new InvalidOperationException("invalid window function context");
            }
            return _expressionVisitor.VisitWindow_expression(context);
        }
    }
}
