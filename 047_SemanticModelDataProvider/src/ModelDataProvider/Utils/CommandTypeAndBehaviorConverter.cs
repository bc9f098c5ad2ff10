/*
 * Translates command types in both directions between the semantic model and extensibility enums,
 * and command behaviors from extensibility to semantic only.
 */
using System;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;

namespace SemanticModelDataProvider.ModelDataProvider.Utils
{
    internal static class CommandTypeAndBehaviorConverter
    {
        /// <summary>
        /// This is the inverse of the overload below over the same three pairs, so a supported
        /// value survives a round trip unchanged.
        /// </summary>
        internal static CommandType Convert(GrapeCity.DataModel.SemanticModeling.Data.CommandType commandType)
        {
            switch (commandType)
            {
                // The semantic Text command maps to Text and back.
                case GrapeCity.DataModel.SemanticModeling.Data.CommandType.Text:
                    return CommandType.Text;

                case GrapeCity.DataModel.SemanticModeling.Data.CommandType.StoredProcedure:
                    // The extensibility member is spelled StoreProcedure and pairs with
                    // StoredProcedure.
                    return CommandType.StoreProcedure;

                case GrapeCity.DataModel.SemanticModeling.Data.CommandType.TableDirect:
                    // TableDirect and TableList form a pair in both directions.
                    return CommandType.TableList;

                default:
                    // Any unlisted value throws ArgumentOutOfRangeException naming the parameter,
                    // instead of falling back to a default.
                    throw new ArgumentOutOfRangeException(nameof(commandType));
            }
        }

        internal static GrapeCity.DataModel.SemanticModeling.Data.CommandType Convert(CommandType commandType)
        {
            switch (commandType)
            {
                case CommandType.Text:
                    return GrapeCity.DataModel.SemanticModeling.Data.CommandType.Text;

                case CommandType.StoreProcedure:
                    return GrapeCity.DataModel.SemanticModeling.Data.CommandType.StoredProcedure;

                case CommandType.TableList:
                    return GrapeCity.DataModel.SemanticModeling.Data.CommandType.TableDirect;

                default:
                    throw new ArgumentOutOfRangeException(nameof(commandType));

            }
        }

        /// <summary>
        /// Only CloseConnection, SequentialAccess and SingleResult are mapped, each to the semantic
        /// member of the same name. There is no reverse conversion for behaviors.
        /// </summary>
        internal static GrapeCity.DataModel.SemanticModeling.Data.CommandBehavior Convert(CommandBehavior commandBehavior)
        {
            switch (commandBehavior)
            {
                case CommandBehavior.CloseConnection:
                    return GrapeCity.DataModel.SemanticModeling.Data.CommandBehavior.CloseConnection;

                case CommandBehavior.SequentialAccess:
                    return GrapeCity.DataModel.SemanticModeling.Data.CommandBehavior.SequentialAccess;

                case CommandBehavior.SingleResult:
                    return GrapeCity.DataModel.SemanticModeling.Data.CommandBehavior.SingleResult;

                default:
                    // Any other behavior value throws, so a caller must pass exactly one of the
                    // three mapped members.
                    throw new ArgumentOutOfRangeException(nameof(commandBehavior));
            }
        }
    }
}
