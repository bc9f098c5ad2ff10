/*
 * Maps between the library's own data enums and their System.Data counterparts through extension
 * methods all named Convert, so callers can write value.Convert() in either direction. Connection
 * states are narrowed to three, command types map one to one, and command behavior flags are
 * translated bit by bit.
 */
namespace GrapeCity.DataModel.SemanticModeling.Data;
public static class ConvertExtensions
{
	/// <summary>
	/// Folds the transient ADO.NET states into the three this library keeps: Connecting counts as
	/// Closed, while Executing and Fetching count as Open. Any value outside the listed members
	/// throws ArgumentOutOfRangeException.
	/// </summary>
	public static ConnectionState Convert(this System.Data.ConnectionState connectionState)
	{
		return connectionState switch
		{
			System.Data.ConnectionState.Closed => ConnectionState.Closed,
			System.Data.ConnectionState.Open => ConnectionState.Open,
			System.Data.ConnectionState.Connecting => ConnectionState.Closed,
			System.Data.ConnectionState.Executing => ConnectionState.Open,
			System.Data.ConnectionState.Fetching => ConnectionState.Open,
			System.Data.ConnectionState.Broken => ConnectionState.Broken,
			_ => throw new ArgumentOutOfRangeException(nameof(connectionState)),
		};
	}
	public static System.Data.CommandType Convert(this CommandType commandType)
	{
		return commandType switch
		{
			CommandType.StoredProcedure => System.Data.CommandType.StoredProcedure,
			CommandType.TableDirect => System.Data.CommandType.TableDirect,
			CommandType.Text => System.Data.CommandType.Text,
			_ => throw new ArgumentOutOfRangeException(nameof(commandType)),
		};
	}
	public static CommandType Convert(this System.Data.CommandType commandType)
	{
		return commandType switch
		{
			System.Data.CommandType.StoredProcedure => CommandType.StoredProcedure,
			System.Data.CommandType.TableDirect => CommandType.TableDirect,
			System.Data.CommandType.Text => CommandType.Text,
			_ => throw new ArgumentOutOfRangeException(nameof(commandType)),
		};
	}
	/// <summary>
	/// Builds the result flag by flag instead of casting, so only the six listed flags carry over.
	/// For example, SingleRow | CloseConnection yields the System.Data SingleRow | CloseConnection
	/// pair, and Default yields Default.
	/// </summary>
	public static System.Data.CommandBehavior Convert(this CommandBehavior commandBehavior)
	{
		System.Data.CommandBehavior result = System.Data.CommandBehavior.Default;
		if ((commandBehavior & (CommandBehavior.SchemaOnly)) == CommandBehavior.SchemaOnly)
		{
			result |= System.Data.CommandBehavior.SchemaOnly;
		}
		if ((commandBehavior & (CommandBehavior.KeyInfo)) == CommandBehavior.KeyInfo)
		{
			result |= System.Data.CommandBehavior.KeyInfo;
		}
		if ((commandBehavior & (CommandBehavior.SingleResult)) == CommandBehavior.SingleResult)
		{
			result |= System.Data.CommandBehavior.SingleResult;
		}
		if ((commandBehavior & (CommandBehavior.SingleRow)) == CommandBehavior.SingleRow)
		{
			result |= System.Data.CommandBehavior.SingleRow;
		}
		if ((commandBehavior & (CommandBehavior.CloseConnection)) == CommandBehavior.CloseConnection)
		{
			result |= System.Data.CommandBehavior.CloseConnection;
		}
		if ((commandBehavior & (CommandBehavior.SequentialAccess)) == CommandBehavior.SequentialAccess)
		{
			result |= System.Data.CommandBehavior.SequentialAccess;
		}
		return result;
	}
}
