/*
 * Per-dialect settings used when building SQL: symbols not allowed in identifiers, maximum
 * identifier length, literal and function formatters, the parameter and delimited-identifier
 * formats, and boolean constants. The formatters and the identifier format must be supplied by a
 * subclass; the rest have overridable defaults.
 */
namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    using Extensibility;

    public abstract class SyntaxProvider
    {
        public virtual char[] RestrictedSymbols
        {
            get
            {
                // A new array is built on every access, so a caller changing its copy affects no
                // one else.
                return "'\\ \"%|=+-)(*&^$!`~:;<>,.?/[]{}".ToCharArray();
            }
        }

        public virtual int MaxIdentifierLength
        {
            get { return 128; }
        }

        public abstract LiteralFormatter LiteralFormatter { get; }

        public abstract FunctionFormatter FunctionFormatter { get; }

        public virtual string ParameterReferenceFormat { get { return "@{0}"; } }

        public virtual string TrueConstant { get { return "CAST(1 AS BIT)"; } }

        public virtual string FalseConstant { get { return "CAST(0 AS BIT)"; } }

        /// <summary>
        /// StatisticsProvider.FormatIdentifier treats the text after {0} in this format as the
        /// closing delimiter.
        /// </summary>
        public abstract string DelimitedIdentifierFormat { get; }
    }
}
