/*
 * Renders one assignment as the syntax's SET keyword followed by "Name = Value"; for example,
 * keyword "SET", Name "x" and Value "1" give "SET x = 1". Name and Value are inserted as given.
 */
using System;


namespace GrapeCity.DataModel.RelationalProvider.Querying;

internal class SetStatement
{
    private readonly SetSyntax _syntax;

    public SetStatement(SetSyntax syntax)
    {
        if (syntax == null)
            throw new ArgumentNullException("syntax");

        _syntax = syntax;
    }

    public string Name { get; set; }
    public string Value { get; set; }

    public override string ToString()
    {
        return string.Format("{0} {1} = {2}", _syntax.Set, Name, Value);
    }
}
