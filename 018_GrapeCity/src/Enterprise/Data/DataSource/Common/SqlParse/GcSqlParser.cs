using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Serilog;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlParse
{
    /// <summary>
    /// Parses the SQL dialect of the data-source providers into the statement model: SELECT with
    /// DISTINCT/TOP, FROM tables, sub-queries and table-valued functions (WITH schema), JOIN/APPLY,
    /// WHERE, GROUP BY/HAVING, ORDER BY, LIMIT/OFFSET and UNION [ALL]; expressions with @parameters,
    /// functions, CASE, BETWEEN, IN, LIKE and IS [NOT] NULL.
    /// Identifiers may be quoted with "", [] or ``. Syntax errors throw GcException(InvalidSQL).
    /// </summary>
    public class GcSqlParser : ISqlParser
    {
        private readonly ILogger _logger;
        private List<Token> _tokens;
        private int _pos;
        private string _sql;

        public GcSqlParser(ILogger logger = null)
        {
            _logger = logger;
        }

        public ISQLStatement Parse(string sql)
        {
            _sql = sql ?? string.Empty;
            _tokens = Tokenize(_sql);
            _pos = 0;
            var statement = ParseSelectStatement();
            Accept(";");
            if (Current.Kind != TokenKind.End)
            {
                throw SyntaxError();
            }
            _logger?.Debug("Parsed sql statement {Sql}", sql);
            return statement;
        }

        #region Statements

        private SelectStatement ParseSelectStatement()
        {
            var statement = ParseSelectCore();
            while (IsKeyword("UNION"))
            {
                Next();
                var compoundType = AcceptKeyword("ALL") ? CompoundType.UnionAll : CompoundType.Union;
                statement.IsCompound = true;
                statement.CompoundStatements ??= new List<CompoundSelectStatement>();
                statement.CompoundStatements.Add(new CompoundSelectStatement { Statement = ParseSelectCore(), CompoundType = compoundType });
            }
            if (IsKeyword("ORDER"))
            {
                Next();
                ExpectKeyword("BY");
                statement.Orderby = ParseList(ParseOrderbyColumn);
            }
            if (AcceptKeyword("LIMIT"))
            {
                statement.Limit = ParseInteger();
                if (AcceptKeyword("OFFSET"))
                {
                    statement.Offset = ParseInteger();
                }
                else if (Accept(","))
                {
                    // LIMIT offset, count
                    statement.Offset = statement.Limit;
                    statement.Limit = ParseInteger();
                }
            }
            else if (AcceptKeyword("OFFSET"))
            {
                statement.Offset = ParseInteger();
                AcceptKeyword("ROWS");
                if (AcceptKeyword("FETCH"))
                {
                    if (!AcceptKeyword("NEXT")) ExpectKeyword("FIRST");
                    statement.Limit = ParseInteger();
                    if (!AcceptKeyword("ROWS")) AcceptKeyword("ROW");
                    ExpectKeyword("ONLY");
                }
            }
            return statement;
        }

        private SelectStatement ParseSelectCore()
        {
            if (Accept("("))
            {
                var inner = ParseSelectStatement();
                Expect(")");
                return inner;
            }
            ExpectKeyword("SELECT");
            var statement = new SelectStatement();
            if (AcceptKeyword("DISTINCT"))
            {
                statement.IsDistinct = true;
            }
            else
            {
                AcceptKeyword("ALL");
            }
            if (AcceptKeyword("TOP"))
            {
                var parenthesized = Accept("(");
                statement.Limit = ParseInteger();
                if (parenthesized) Expect(")");
            }
            statement.Columns = ParseList(ParseSelectColumn);
            if (AcceptKeyword("FROM"))
            {
                statement.TableOrSubquery = ParseTableOrSubquery();
                var joins = new List<JoinTable>();
                while (true)
                {
                    if (Accept(","))
                    {
                        joins.Add(new JoinTable { JoinType = JoinType.Cross, Table = ParseTableOrSubquery() });
                        continue;
                    }
                    var joinType = ParseJoinType();
                    if (joinType == null) break;
                    var join = new JoinTable { JoinType = joinType.Value, Table = ParseTableOrSubquery() };
                    if (joinType != JoinType.Cross && joinType != JoinType.CrossApply && joinType != JoinType.OuterApply)
                    {
                        ExpectKeyword("ON");
                        join.JoinContraints = ParseExpression();
                    }
                    joins.Add(join);
                }
                if (joins.Count > 0)
                {
                    statement.IsJoin = true;
                    statement.JoinTables = joins;
                }
            }
            if (AcceptKeyword("WHERE"))
            {
                statement.Where = ParseExpression();
            }
            if (IsKeyword("GROUP"))
            {
                Next();
                ExpectKeyword("BY");
                statement.Groupby = new GroupbyClause { Columns = ParseList(ParseGroupbyColumn) };
                if (AcceptKeyword("HAVING"))
                {
                    statement.Groupby.Having = ParseExpression();
                }
            }
            return statement;
        }

        private JoinType? ParseJoinType()
        {
            if (AcceptKeyword("JOIN")) return JoinType.Inner;
            if (IsKeyword("INNER") && IsKeyword("JOIN", 1))
            {
                Next(); Next();
                return JoinType.Inner;
            }
            if (IsKeyword("LEFT") || IsKeyword("RIGHT") || IsKeyword("FULL"))
            {
                var side = Current.Upper;
                var outer = IsKeyword("OUTER", 1);
                if (!IsKeyword("JOIN", outer ? 2 : 1)) return null;
                Next();
                if (outer) Next();
                Next();
                switch (side)
                {
                    case "LEFT": return outer ? JoinType.LeftOuter : JoinType.Left;
                    case "RIGHT": return outer ? JoinType.RightOuter : JoinType.Right;
                    default: return JoinType.FullOuter;
                }
            }
            if (IsKeyword("CROSS") && IsKeyword("JOIN", 1))
            {
                Next(); Next();
                return JoinType.Cross;
            }
            if ((IsKeyword("CROSS") || IsKeyword("OUTER")) && IsKeyword("APPLY", 1))
            {
                var cross = IsKeyword("CROSS");
                Next(); Next();
                return cross ? JoinType.CrossApply : JoinType.OuterApply;
            }
            return null;
        }

        private TableOrSubquery ParseTableOrSubquery()
        {
            var table = new TableOrSubquery();
            if (Accept("("))
            {
                table.SubQueryStatement = ParseSelectStatement();
                Expect(")");
            }
            else
            {
                var first = ExpectIdentifier(out var quoted);
                if (Current.Text == "(" && !quoted)
                {
                    // table-valued function
                    Next();
                    var function = new FunctionExpression { FunctionName = first, SubExpressions = Current.Text == ")" ? new List<IExpression>() : ParseList(ParseExpression) };
                    Expect(")");
                    table.TableValuedFunctionQuery = new TableValuedFunctionQuery { FunctionExpression = function };
                    if (AcceptKeyword("WITH"))
                    {
                        Expect("(");
                        table.TableValuedFunctionQuery.WithColumnDefs = ParseList(ParseWithColumnDef);
                        Expect(")");
                    }
                    table.Name = first;
                }
                else
                {
                    var parts = new List<string> { first };
                    while (Accept("."))
                    {
                        parts.Add(ExpectIdentifier(out quoted));
                    }
                    table.Name = parts.Last();
                    table.Database = parts.Count > 1 ? string.Join(".", parts.Take(parts.Count - 1)) : null;
                    table.IsKeyword = quoted && IsReserved(table.Name);
                }
            }
            table.Alias = ParseAlias();
            return table;
        }

        private WithColumnDef ParseWithColumnDef()
        {
            var column = ExpectIdentifier(out _);
            var typeStart = Current.Start;
            var typeName = ExpectIdentifier(out _).ToUpperInvariant();
            if (Accept("("))
            {
                while (Current.Text != ")" && Current.Kind != TokenKind.End) Next();
                Expect(")");
            }
            while (Current.Text != "," && Current.Text != ")" && Current.Kind != TokenKind.End)
            {
                Next();
            }
            var definition = _sql.Substring(typeStart, Previous.End - typeStart).Trim();
            return new WithColumnDef(column, MapDataType(typeName), definition);
        }

        private static Type MapDataType(string typeName)
        {
            switch (typeName)
            {
                case "INT":
                case "INTEGER":
                    return typeof(int);
                case "SMALLINT":
                    return typeof(short);
                case "TINYINT":
                    return typeof(byte);
                case "BIGINT":
                    return typeof(long);
                case "FLOAT":
                case "DOUBLE":
                case "REAL":
                    return typeof(double);
                case "DECIMAL":
                case "NUMERIC":
                case "MONEY":
                    return typeof(decimal);
                case "BIT":
                case "BOOL":
                case "BOOLEAN":
                    return typeof(bool);
                case "DATE":
                case "DATETIME":
                case "DATETIME2":
                case "TIMESTAMP":
                    return typeof(DateTime);
                case "STRING":
                case "TEXT":
                case "CHAR":
                case "NCHAR":
                case "VARCHAR":
                case "NVARCHAR":
                    return typeof(string);
                default:
                    return typeof(object);
            }
        }

        private ColumnExpression ParseSelectColumn()
        {
            var start = Current.Start;
            var expression = ParseExpression();
            var column = ToColumn(expression, start);
            var alias = ParseAlias();
            if (alias != null)
            {
                column.Alias = alias;
            }
            return column;
        }

        private ColumnExpression ParseGroupbyColumn()
        {
            var start = Current.Start;
            return ToColumn(ParseExpression(), start);
        }

        private OrderbyColumn ParseOrderbyColumn()
        {
            var start = Current.Start;
            var column = ToColumn(ParseExpression(), start);
            var order = "ASC";
            if (AcceptKeyword("DESC")) order = "DESC";
            else AcceptKeyword("ASC");
            return new OrderbyColumn { Column = column, Order = order };
        }

        /// <summary>
        /// A plain column reference stays a ColumnExpression; any other expression is wrapped in a
        /// ColumnExpression named after its source text.
        /// </summary>
        private ColumnExpression ToColumn(IExpression expression, int start)
        {
            if (expression is ColumnExpression column)
            {
                return column;
            }
            if (expression is KeywordExpression keyword && keyword.Keyword == "*")
            {
                return new ColumnExpression { ColumnName = "*" };
            }
            var text = _sql.Substring(start, Math.Max(0, Previous.End - start)).Trim();
            return new ColumnExpression { ColumnName = text, SubExpressions = new List<IExpression> { expression } };
        }

        private string ParseAlias()
        {
            if (AcceptKeyword("AS"))
            {
                if (Current.Kind == TokenKind.String)
                {
                    return Next().Value;
                }
                return ExpectIdentifier(out _);
            }
            if (Current.Kind == TokenKind.QuotedIdentifier || (Current.Kind == TokenKind.Identifier && !IsReserved(Current.Upper)))
            {
                return Next().Value;
            }
            return null;
        }

        #endregion

        #region Expressions

        private IExpression ParseExpression() => ParseOr();

        private IExpression ParseOr()
        {
            var left = ParseAnd();
            while (AcceptKeyword("OR"))
            {
                left = Binary("OR", left, ParseAnd());
            }
            return left;
        }

        private IExpression ParseAnd()
        {
            var left = ParseNot();
            while (AcceptKeyword("AND"))
            {
                left = Binary("AND", left, ParseNot());
            }
            return left;
        }

        private IExpression ParseNot()
        {
            if (IsKeyword("NOT") && !IsKeyword("EXISTS", 1))
            {
                Next();
                return new OperationExpression { Operator = "NOT", OperationType = OperationType.Unary, SubExpressions = new List<IExpression> { ParseNot() } };
            }
            return ParseComparison();
        }

        private IExpression ParseComparison()
        {
            var left = ParseAdditive();
            while (true)
            {
                var text = Current.Text;
                if (Current.Kind == TokenKind.Symbol && (text == "=" || text == "<>" || text == "!=" || text == "<" || text == ">" || text == "<=" || text == ">="))
                {
                    Next();
                    left = Binary(text, left, ParseAdditive());
                    continue;
                }
                var negated = false;
                if (IsKeyword("NOT") && (IsKeyword("LIKE", 1) || IsKeyword("IN", 1) || IsKeyword("BETWEEN", 1)))
                {
                    Next();
                    negated = true;
                }
                if (AcceptKeyword("LIKE"))
                {
                    left = Binary(negated ? "NOT LIKE" : "LIKE", left, ParseAdditive());
                    continue;
                }
                if (AcceptKeyword("IN"))
                {
                    Expect("(");
                    IExpression right;
                    if (IsKeyword("SELECT"))
                    {
                        right = new SubQueryExpression { Statement = ParseSelectStatement() };
                    }
                    else
                    {
                        right = new ListExpression { SubExpressions = ParseList(ParseExpression) };
                    }
                    Expect(")");
                    left = Binary(negated ? "NOT IN" : "IN", left, right);
                    continue;
                }
                if (AcceptKeyword("BETWEEN"))
                {
                    var low = ParseAdditive();
                    ExpectKeyword("AND");
                    var high = ParseAdditive();
                    IExpression between = new BetweenExpression { SubExpressions = new List<IExpression> { left, low, high } };
                    left = negated
                        ? new OperationExpression { Operator = "NOT", OperationType = OperationType.Unary, SubExpressions = new List<IExpression> { between } }
                        : between;
                    continue;
                }
                if (negated)
                {
                    throw SyntaxError();
                }
                if (AcceptKeyword("IS"))
                {
                    var op = AcceptKeyword("NOT") ? "IS NOT" : "IS";
                    ExpectKeyword("NULL");
                    left = Binary(op, left, new LiteralValueExpression { ValueType = LiteralValueType.Null, Value = "NULL" });
                    continue;
                }
                return left;
            }
        }

        private IExpression ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (Current.Kind == TokenKind.Symbol && (Current.Text == "+" || Current.Text == "-" || Current.Text == "||"))
            {
                var op = Next().Text == "||" ? "+" : Previous.Text;
                left = Binary(op, left, ParseMultiplicative());
            }
            return left;
        }

        private IExpression ParseMultiplicative()
        {
            var left = ParseUnary();
            while (Current.Kind == TokenKind.Symbol && (Current.Text == "*" || Current.Text == "/" || Current.Text == "%"))
            {
                var op = Next().Text;
                left = Binary(op, left, ParseUnary());
            }
            return left;
        }

        private IExpression ParseUnary()
        {
            if (Current.Kind == TokenKind.Symbol && (Current.Text == "-" || Current.Text == "+"))
            {
                var op = Next().Text;
                if (Current.Kind == TokenKind.Number)
                {
                    var number = Next().Text;
                    return new LiteralValueExpression { ValueType = LiteralValueType.Number, Value = op == "-" ? "-" + number : number };
                }
                return new OperationExpression { Operator = op, OperationType = OperationType.Unary, SubExpressions = new List<IExpression> { ParseUnary() } };
            }
            return ParsePrimary();
        }

        private IExpression ParsePrimary()
        {
            var token = Current;
            switch (token.Kind)
            {
                case TokenKind.Number:
                    Next();
                    return new LiteralValueExpression { ValueType = LiteralValueType.Number, Value = token.Text };
                case TokenKind.String:
                    Next();
                    return new LiteralValueExpression { ValueType = LiteralValueType.String, Value = token.Value.Replace("'", "''") };
                case TokenKind.Parameter:
                    Next();
                    return new ParamExpression { ParamName = token.Text };
                case TokenKind.Symbol:
                    if (token.Text == "*")
                    {
                        Next();
                        return new KeywordExpression { Keyword = "*" };
                    }
                    if (token.Text == "(")
                    {
                        Next();
                        IExpression inner;
                        if (IsKeyword("SELECT"))
                        {
                            inner = new SubQueryExpression { Statement = ParseSelectStatement() };
                        }
                        else
                        {
                            inner = ParseExpression();
                            if (Current.Text == ",")
                            {
                                var items = new List<IExpression> { inner };
                                while (Accept(",")) items.Add(ParseExpression());
                                inner = new ListExpression { SubExpressions = items };
                            }
                        }
                        Expect(")");
                        return inner;
                    }
                    throw SyntaxError();
                case TokenKind.Identifier:
                    switch (token.Upper)
                    {
                        case "NULL":
                            Next();
                            return new LiteralValueExpression { ValueType = LiteralValueType.Null, Value = "NULL" };
                        case "TRUE":
                        case "FALSE":
                            Next();
                            return new LiteralValueExpression { ValueType = LiteralValueType.Boolean, Value = token.Upper == "TRUE" ? "True" : "False" };
                        case "CASE":
                            return ParseCase();
                    }
                    if (IsReserved(token.Upper) && Peek(1).Text != "(")
                    {
                        throw SyntaxError();
                    }
                    return ParseNameOrFunction();
                case TokenKind.QuotedIdentifier:
                    return ParseNameOrFunction();
                default:
                    throw SyntaxError();
            }
        }

        private IExpression ParseNameOrFunction()
        {
            var first = ExpectIdentifier(out var quoted);
            if (!quoted && Current.Text == "(")
            {
                Next();
                var function = new FunctionExpression { FunctionName = first, SubExpressions = new List<IExpression>() };
                if (Current.Text != ")")
                {
                    if (AcceptKeyword("DISTINCT"))
                    {
                        if (string.Equals(first, "COUNT", StringComparison.OrdinalIgnoreCase))
                        {
                            function.FunctionName = "COUNT_DISTINCT";
                        }
                    }
                    function.SubExpressions = ParseList(ParseExpression);
                }
                Expect(")");
                return function;
            }
            var parts = new List<string> { first };
            while (Current.Text == ".")
            {
                Next();
                if (Accept("*"))
                {
                    parts.Add("*");
                    break;
                }
                parts.Add(ExpectIdentifier(out _));
            }
            var column = new ColumnExpression { ColumnName = parts[parts.Count - 1] };
            if (parts.Count > 1) column.TableName = parts[parts.Count - 2];
            if (parts.Count > 2) column.Database = string.Join(".", parts.Take(parts.Count - 2));
            return column;
        }

        private IExpression ParseCase()
        {
            ExpectKeyword("CASE");
            var caseWhen = new CaseWhenExpression { WhenThenPairs = new List<WhenThenPair>() };
            if (!IsKeyword("WHEN"))
            {
                caseWhen.CaseExpression = ParseExpression();
            }
            while (AcceptKeyword("WHEN"))
            {
                var when = ParseExpression();
                ExpectKeyword("THEN");
                caseWhen.WhenThenPairs.Add(new WhenThenPair { WhenExpression = when, ThenExpression = ParseExpression() });
            }
            if (caseWhen.WhenThenPairs.Count == 0)
            {
                throw SyntaxError();
            }
            if (AcceptKeyword("ELSE"))
            {
                caseWhen.ElseExpresson = ParseExpression();
            }
            ExpectKeyword("END");
            return caseWhen;
        }

        private static OperationExpression Binary(string op, IExpression left, IExpression right)
        {
            return new OperationExpression { Operator = op, OperationType = OperationType.Binary, SubExpressions = new List<IExpression> { left, right } };
        }

        #endregion

        #region Token helpers

        private static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "GROUP", "BY", "HAVING", "ORDER", "LIMIT", "OFFSET", "UNION", "ALL", "DISTINCT",
            "TOP", "AS", "ON", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "OUTER", "CROSS", "APPLY", "AND", "OR", "NOT",
            "IN", "IS", "NULL", "LIKE", "BETWEEN", "CASE", "WHEN", "THEN", "ELSE", "END", "ASC", "DESC", "WITH", "FETCH",
            "ROWS", "EXISTS"
        };

        private static bool IsReserved(string word) => Reserved.Contains(word);

        private Token Current => _tokens[_pos];

        private Token Previous => _pos > 0 ? _tokens[_pos - 1] : _tokens[0];

        private Token Peek(int offset) => _tokens[Math.Min(_pos + offset, _tokens.Count - 1)];

        private Token Next()
        {
            var token = _tokens[_pos];
            if (_pos < _tokens.Count - 1) _pos++;
            return token;
        }

        private bool IsKeyword(string keyword, int offset = 0)
        {
            var token = Peek(offset);
            return token.Kind == TokenKind.Identifier && token.Upper == keyword;
        }

        private bool AcceptKeyword(string keyword)
        {
            if (!IsKeyword(keyword)) return false;
            Next();
            return true;
        }

        private void ExpectKeyword(string keyword)
        {
            if (!AcceptKeyword(keyword)) throw SyntaxError();
        }

        private bool Accept(string symbol)
        {
            if (Current.Kind != TokenKind.Symbol || Current.Text != symbol) return false;
            Next();
            return true;
        }

        private void Expect(string symbol)
        {
            if (!Accept(symbol)) throw SyntaxError();
        }

        private string ExpectIdentifier(out bool quoted)
        {
            quoted = Current.Kind == TokenKind.QuotedIdentifier;
            if (Current.Kind != TokenKind.Identifier && !quoted) throw SyntaxError();
            return Next().Value;
        }

        private int ParseInteger()
        {
            if (Current.Kind != TokenKind.Number || !int.TryParse(Current.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                throw new GcException(GcErrorCode.E_90004).AddInfo("Token", Current.Text).AddInfo("Position", Current.Start);
            }
            Next();
            return value;
        }

        private List<T> ParseList<T>(Func<T> parseItem)
        {
            var items = new List<T> { parseItem() };
            while (Accept(","))
            {
                items.Add(parseItem());
            }
            return items;
        }

        private GcException SyntaxError()
        {
            return new GcException(GcErrorCode.InvalidSQL).AddInfo("Token", Current.Kind == TokenKind.End ? "<end>" : Current.Text).AddInfo("Position", Current.Start);
        }

        private enum TokenKind
        {
            Identifier,
            QuotedIdentifier,
            String,
            Number,
            Parameter,
            Symbol,
            End
        }

        private sealed class Token
        {
            public TokenKind Kind;
            public string Text;
            public string Value;
            public int Start;
            public int End;
            public string Upper => Text.ToUpperInvariant();
        }

        private static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                var c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    var close = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = close < 0 ? sql.Length : close + 2;
                    continue;
                }
                var start = i;
                if (c == '\'')
                {
                    var value = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= sql.Length) throw new GcException(GcErrorCode.InvalidSQL).AddInfo("Position", start);
                        if (sql[i] == '\'')
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == '\'')
                            {
                                value.Append('\'');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        value.Append(sql[i++]);
                    }
                    tokens.Add(new Token { Kind = TokenKind.String, Text = sql.Substring(start, i - start), Value = value.ToString(), Start = start, End = i });
                    continue;
                }
                if (c == '"' || c == '[' || c == '`')
                {
                    var closing = c == '[' ? ']' : c;
                    var value = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= sql.Length) throw new GcException(GcErrorCode.InvalidSQL).AddInfo("Position", start);
                        if (sql[i] == closing)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == closing)
                            {
                                value.Append(closing);
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        value.Append(sql[i++]);
                    }
                    tokens.Add(new Token { Kind = TokenKind.QuotedIdentifier, Text = sql.Substring(start, i - start), Value = value.ToString(), Start = start, End = i });
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < sql.Length && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < sql.Length && (char.IsDigit(sql[i + 1]) || ((sql[i + 1] == '+' || sql[i + 1] == '-') && i + 2 < sql.Length && char.IsDigit(sql[i + 2]))))
                    {
                        i += 2;
                        while (i < sql.Length && char.IsDigit(sql[i])) i++;
                    }
                    var text = sql.Substring(start, i - start);
                    tokens.Add(new Token { Kind = TokenKind.Number, Text = text, Value = text, Start = start, End = i });
                    continue;
                }
                if (c == '@' || char.IsLetter(c) || c == '_' || c == '$' || c == '#')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '$' || sql[i] == '#' || sql[i] == '@')) i++;
                    var text = sql.Substring(start, i - start);
                    tokens.Add(new Token { Kind = c == '@' ? TokenKind.Parameter : TokenKind.Identifier, Text = text, Value = text, Start = start, End = i });
                    continue;
                }
                var two = i + 1 < sql.Length ? sql.Substring(i, 2) : null;
                if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||")
                {
                    i += 2;
                    tokens.Add(new Token { Kind = TokenKind.Symbol, Text = two, Value = two, Start = start, End = i });
                    continue;
                }
                if ("=<>+-*/%(),.;".IndexOf(c) >= 0)
                {
                    i++;
                    tokens.Add(new Token { Kind = TokenKind.Symbol, Text = c.ToString(), Value = c.ToString(), Start = start, End = i });
                    continue;
                }
                throw new GcException(GcErrorCode.InvalidSQL).AddInfo("Token", c.ToString()).AddInfo("Position", start);
            }
            tokens.Add(new Token { Kind = TokenKind.End, Text = string.Empty, Value = string.Empty, Start = sql.Length, End = sql.Length });
            return tokens;
        }

        #endregion
    }
}
