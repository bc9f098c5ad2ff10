/*
 * Builds the text of a SELECT query from parts a caller fills in: modifiers, a field list, a FROM
 * source, an alias, joins, a WHERE condition, GROUP BY and ORDER BY. The WHERE condition is built
 * up through AppendWhere. ToString lays these out in that order, slotting them into format strings
 * from the SelectSyntax given at construction. Keyword spelling therefore comes from the syntax
 * object, and line layout comes from here. From must be set before ToString, because a null From
 * makes the StringReader constructor throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GrapeCity.DataModel.RelationalProvider.Querying;

internal class SelectStatement
{
    private readonly SelectSyntax _syntax;
    private readonly List<string> _modifiers;
    private readonly List<string> _fields;
    private readonly List<JoinStatement> _joins;
    private readonly List<string> _orderBy;
    private readonly List<string> _groupBy;

    public SelectStatement(SelectSyntax syntax)
    {
        if (syntax == null)
            throw new ArgumentNullException("syntax");

        _syntax = syntax;
        _modifiers = new List<string>();
        _fields = new List<string>();
        _joins = new List<JoinStatement>();
        _orderBy = new List<string>();
        _groupBy = new List<string>();
    }

    public List<string> Modifiers
    {
        get { return _modifiers; }
    }

    public List<string> Fields
    {
        get { return _fields; }
    }

    public string From { get; set; }
    public string Alias { get; set; }

    public List<JoinStatement> Joins
    {
        get { return _joins; }
    }

    /// <summary>
    /// Only AppendWhere sets this. It stays null until the first non-empty filter arrives.
    /// </summary>
    public string Where { get; private set; }

    public List<string> OrderBy
    {
        get { return _orderBy; }
    }

    public List<string> GroupBy
    {
        get { return _groupBy; }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        // The first line holds the modifiers joined by spaces (empty when there are none),
        // followed by a four-space indent for the field list.
        sb.AppendLine(string.Join(" ", _modifiers.ToArray())).Append("    ");
        // With no fields, every column is selected.
        if (_fields.Count == 0)
        {
            sb.AppendLine("*");
        }
        else
        {
            // Each field goes on its own indented line: fields "a" and "b" give "a," then a new
            // line of four spaces and "b".
            sb.AppendLine(string.Join("," + Environment.NewLine + "    ", _fields.ToArray()));
        }

        StringBuilder froms = new StringBuilder();

        // From may span several lines. It is split so that each line after the first is
        // re-indented by four spaces under the FROM keyword.
        System.IO.StringReader reader = new System.IO.StringReader(From);
        List<string> lstHoldLines = new List<string>();
        string temp = reader.ReadLine();
        while (temp != null)
        {
            lstHoldLines.Add(temp);
            temp = reader.ReadLine();
        }

        if (lstHoldLines.Count == 1)
            froms.AppendLine(lstHoldLines[0]);
        else
            froms.AppendLine(string.Join(Environment.NewLine + "    ", lstHoldLines.ToArray()));
        
        StringBuilder selectStatement = new StringBuilder();
        // In the Select template, {0} receives the modifiers-and-fields block and {1} receives the
        // FROM block, each already ending in a line break.
        selectStatement.AppendFormat(_syntax.Select, sb, froms);
        if (!string.IsNullOrEmpty(Alias))
        {
            selectStatement.AppendFormat(_syntax.Alias, Alias).AppendLine();
        }

        // Each join supplies its own text, including any line breaks, and nothing is inserted
        // between joins.
        foreach (JoinStatement join in Joins)
        {
            selectStatement.Append(join.ToString());
        }

        if (!string.IsNullOrEmpty(Where))
        {
            selectStatement.AppendFormat(_syntax.Where, Where).AppendLine();
        }

        // GROUP BY is written before ORDER BY, and each list is joined with ", ".
        if (_groupBy.Count > 0)
        {
            selectStatement
                .AppendFormat(_syntax.GroupBy, string.Join(", ", _groupBy.ToArray()))
                .AppendLine();
        }
        if (_orderBy.Count > 0)
        {
            selectStatement
                .AppendFormat(_syntax.OrderBy, string.Join(", ", _orderBy.ToArray()))
                .AppendLine();
        }

        return selectStatement.ToString();
    }

    public void AppendWhere(string filterClause)
    {
        // A null or empty filter leaves Where unchanged.
        if (string.IsNullOrEmpty(filterClause))
        {
            return;
        }

        // Each new filter is ANDed on, and both conditions are parenthesised so an OR inside
        // either keeps its meaning: "a or b" then "c or d" gives "(a or b) and (c or d)".
        Where = string.IsNullOrEmpty(Where) ? filterClause : string.Format("({0}) and ({1})", Where, filterClause);
    }
}
