/*
 * Walks an ANTLR parse tree for DQL text and builds QueryStatement objects from it. VisitDql maps
 * each statement node through VisitStatement, which dispatches to a select statement or a dataset
 * definition. A select is built in VisitQuery_specification, and its ordering is appended
 * afterwards. Expression subtrees go to the shared QueryExpressionVisitor, while this class
 * handles clause structure, aliases, limits and joins. A missing required keyword raises an
 * exception.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Antlr;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System;
using System.Linq;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL
{
    public class QueryVisitor : DQLBaseVisitor<object>
    {
        /// <summary>
        /// A single expression visitor instance is reused for every expression node this object
        /// visits.
        /// </summary>
        QueryExpressionVisitor _exprParser = new QueryExpressionVisitor();

        public override object VisitDql(DQLParser.DqlContext context)
        {
            var statements = context.statement();

            if (statements == null || statements.Length < 1) throw new InvalidOperationException("seq");

            // Select is deferred: statements are visited only when the caller enumerates the
            // result, so cast or parse failures surface then, and each further enumeration builds
            // new statements.
            var qStmts = statements.Select((ctx)=>(QueryStatement)this.VisitStatement(ctx));
            
            return qStmts;
        }

        public override object VisitStatement(DQLParser.StatementContext context)
        {
            if(context.select_statement() != null)
            {
                return this.VisitSelect_statement(context.select_statement());
            }
            else if(context.dataset_define_statement() != null)
            {
                return this.VisitDataset_define_statement(context.dataset_define_statement());
            }
            else
                throw new InvalidOperationException("unknow seq statement.");
        }

        public override object VisitSelect_statement(DQLParser.Select_statementContext context)
        {
            var stmt = (QueryStatement)VisitQuery_specification(context.query_specification());
            // order item.
            if (context.orderByOptional() != null)
            {
                var otdr = _exprParser.VisitOrderByOptional(context.orderByOptional());
                // The order-by visitor returns one item whose Arguments are the individual order
                // entries, appended after the query specification is built.
                stmt.OrderList.AddRange(otdr.Arguments);
            }
            
            return stmt;
        }

        public override object VisitDataset_define_statement(DQLParser.Dataset_define_statementContext context)
        {
            if (context.K_DATASET() == null) throw new NullReferenceException("Dataset");
            return VisitCommon_table_expression(context.common_table_expression());
        }

        public override object VisitCommon_table_expression(DQLParser.Common_table_expressionContext context)
        {
            DatasetDefineStatement dds = new DatasetDefineStatement();
            dds.Name = context.dataset_name().GetText();
            dds.ColumnNames.AddRange((IEnumerable<string>)this.VisitColumn_name_list(context.column_name_list()));
            if (context.K_AS() == null) throw new NullReferenceException("as");

            QueryStatement sqlCtx = (QueryStatement)this.VisitSelect_statement(context.select_statement());
            // Copy takes the select statement's values and list entries into dds before sqlCtx is
            // cleared; if the clear came first, dds would receive empty parts.
            dds.Copy(sqlCtx);
            sqlCtx.Clear();
            return dds;
        }

        public override object VisitQuery_specification(DQLParser.Query_specificationContext context)
        {
            var stmt = new QueryStatement();
            if (context.K_FROM() == null) throw new NullReferenceException("from");

            // Only leading and trailing square brackets are stripped, so [Orders] becomes Orders.
            stmt.BaseEntity = context.table_name().GetText().Trim('[',']');

            if (context.K_SELECT() == null) throw new NullReferenceException("select");

            if (context.K_DISTINCT() != null)
            {
                stmt.Distinct = true;
            }

            if(context.limit_clause() != null)
            {
                stmt.Limit = (decimal)this.VisitLimit_clause(context.limit_clause());
            }

            stmt.QueryItems.AddRange((IEnumerable<ExpressionItem>)this.VisitSelect_list(context.select_list()));

            if (context.K_JOIN() != null)
            {
                var joins = context.join_expression();

                if (joins == null || joins.Length < 1) throw new InvalidOperationException("join");

                stmt.JoinRelations.AddRang(joins.Select((ctx) => (JoinItem)this.VisitJoin_expression(ctx)));
            }

            if (context.K_WHERE() != null)
            {
                // When WHERE is present, its condition is taken as the first expression child,
                // index 0.
                ExpressionItem filters = _exprParser.VisitExpression(context.expression(0));

                stmt.SetFilter(filters);
            }

            if (context.K_GROUP() != null && context.K_BY() != null)
            {
                var grps = context.expression();

                if (grps == null || grps.Length < 1) throw new InvalidOperationException("group by");

                // The code treats expression() as holding the where, group-by and having
                // expressions in that order, with the group items between them; e.g. WHERE a > 1
                // GROUP BY b, c HAVING x gives four expressions, start 1 and end 3, so b and c are
                // added.
                int startIndex = context.K_WHERE() == null ? 0 : 1;
                int endIndex = context.K_HAVING() == null ? grps.Length : grps.Length - 1;
                for(int i = startIndex; i < endIndex; i++)
                {
                    stmt.GroupList.Add(_exprParser.VisitExpression(grps[i]));
                }
            }

            if (context.K_HAVING() != null)
            {
                // The having condition is taken as the last expression child.
                stmt.Having = _exprParser.VisitExpression(context.expression(context.expression().Length - 1));
            }
            return stmt;
        }

        public override object VisitLimit_clause(DQLParser.Limit_clauseContext context)
        {
            if (context.K_LIMIT() == null) throw new NullReferenceException("limit");

            // Convert.ToDecimal throws FormatException for literal text it cannot parse.
            return Convert.ToDecimal(context.NUMERIC_LITERAL().GetText());
        }

        public override object VisitSelect_list(DQLParser.Select_listContext context)
        {
            // Returns a deferred sequence; the caller's AddRange enumerates it once, converting
            // each select element in order.
            return context.select_list_elem().Select((ctx) => (ExpressionItem)this.VisitSelect_list_elem(ctx));
        }

        public override object VisitSelect_list_elem(DQLParser.Select_list_elemContext context)
        {
            ExpressionItem currItem = _exprParser.VisitExpression(context.expression());

            if (context.as_column_alias() != null)
            {
                // Only the alias's column name text is kept, replacing whatever Alias the
                // expression visitor returned.
                currItem.Alias = (string)this.VisitAs_column_alias(context.as_column_alias());
            }

            return currItem;
        }

        public override object VisitAs_column_alias(DQLParser.As_column_aliasContext context)
        {
            return context.column_name().GetText();
        }

        public override object VisitColumn_name_list(DQLParser.Column_name_listContext context)
        {
            return context.column_name().Select((ctx)=>ctx.GetText());
        }

        public override object VisitJoin_expression(DQLParser.Join_expressionContext context)
        {
            JoinItem join = new JoinItem();
            // The first join entity name is the source and the second the target, both kept as raw
            // text.
            join.Source = context.join_entity_name(0).GetText();
            join.Target = context.join_entity_name(1).GetText();
            // Enum.Parse ignores case here, so join text matching a JoinType member name in any
            // casing parses; other text throws ArgumentException.
            join.JoinType = (JoinType)Enum.Parse(typeof(JoinType), context.join_type().GetText(), true);
            return join;
        }

        public override object VisitJoin_entity_name(DQLParser.Join_entity_nameContext context)
        {
            // These name and type visitors fall back to the ANTLR default child walk; the callers
            // above read the nodes' text directly instead.
            return this.VisitChildren(context);
        }

        public override object VisitJoin_type(DQLParser.Join_typeContext context)
        {
            return VisitChildren(context);
        }

        public override object VisitColumn_name(DQLParser.Column_nameContext context)
        {
            return VisitChildren(context);
        }

        public override object VisitTable_name(DQLParser.Table_nameContext context)
        {
            return VisitChildren(context);
        }

        public override object VisitDataset_name(DQLParser.Dataset_nameContext context)
        {
            return this.VisitChildren(context);
        }

        public override object VisitExpression(DQLParser.ExpressionContext context)
        {
            return _exprParser.VisitExpression(context);
        }
    }
}
