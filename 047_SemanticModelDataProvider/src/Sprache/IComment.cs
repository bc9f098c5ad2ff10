/*
 * Describes comment syntax by its markers and exposes parsers for single-line comments, multi-line
 * comments or either kind.
 */
using System;

namespace SemanticModelDataProvider.Sprache
{
    interface IComment
    {
        string Single { get; set; }
        string NewLine { get; set; }

        string MultiOpen { get; set; }
        string MultiClose { get; set; }

        Parser<string> SingleLineComment { get; }
        Parser<string> MultiLineComment { get; }
        Parser<string> AnyComment { get; }
    }
}
