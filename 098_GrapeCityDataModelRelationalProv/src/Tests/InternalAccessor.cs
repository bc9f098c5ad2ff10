/*
 * Static helpers let tests build internal definition objects and swap the command text through a
 * settable delegate.
 */
using GrapeCity.DataModel.RelationalProvider.Definition;
using System;

namespace GrapeCity.DataModel.RelationalProvider.Tests
{
    internal static class InternalAccessor
    {
        /// <summary>
        /// When this is null, OnCommandTextBuilt returns the command unchanged; otherwise the
        /// delegate's return value replaces it.
        /// </summary>
        public static Func<string, string>? CommandTextBuilt;

        public static string OnCommandTextBuilt(string command)
        {
            return CommandTextBuilt == null ? command : CommandTextBuilt(command);
        }

        /// <summary>
        /// Builds the column as an expression column whose expression text is the given argument.
        /// </summary>
        public static LogicalColumn CreateExpressionColumn(string name, string expression)
        {
            return new LogicalColumn(name)
            {
                ExpressionText = expression,
                ColumnType = ColumnType.Expression
            };
        }

        public static FunctionTable CreateFunctionTable(string name)
        {
            return new FunctionTable(name);
        }

        public static StoredProcedureTable CreateStoredProcedureTable(string name)
        {
            return new StoredProcedureTable(name);
        }

        public static FunctionParameter CreateFunctionParameter(string name, Type type, string nativeType)
        {
            return new FunctionParameter(name, type, nativeType);
        }
    }
}
