/*
 * A flag set of SQL value types in which the value 2 is unassigned. Number combines Float,
 * Decimal, Short, Integer and Long into 124.
 */
namespace GrapeCity.DataModel.SemanticModeling.Extensibility;

[Flags]
public enum SqlDataType
{
	Null = 0,
	DateTime = 1,
	Float = 4,
	Decimal = 8,
	Short = 16,
	Integer = 32,
	Long = 64,
	Boolean = 128,
	String = 256,
	Binary = 512,
	EntityKey = 1024,
	SystemBoolean = 2048,
	SystemGuid = 4096,
	Object = 8192,
	All = 5117,
	BitFlags = 16384,
	PlainText = 32768,
	Category = 65536,
	None = Null,
	Void = Null,
	Unknown = Null,
	Double = Float,
	Int = Integer,
	Int32 = Integer,
	Int64 = Long,
	Bool = Boolean,
	Bit = SystemBoolean,
	Guid = SystemGuid,
	Number = Float | Decimal | Short | Integer | Long,
	AnyNumeric = Number,
	/// <summary>
	/// Adds DateTime and String to Number, giving 381.
	/// </summary>
	Orderable = Number | DateTime | String
}
