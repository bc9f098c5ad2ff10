/*
 * A flag set of value types in which many names alias one bit; Null, Unknown, None, Unspecified
 * and Void are all zero.
 */
namespace GrapeCity.DataModel.SemanticModeling.Definition;

[Flags]
public enum DataType : int
{
	Null = 0,
	Unknown = Null,
	None = Null,
	Unspecified = Null,
	Void = Null,
	DateTime = 1,
	Date = DateTime,
	DateAndTime = DateTime,
	Float = 2,
	Double = Float,
	FloatingNumber = Float,
	Decimal = 4,
	Currency = Decimal,
	Integer = 8,
	Int = Integer,
	Int32 = Integer,
	Boolean = 16,
	Bool = Boolean,
	Logical = Boolean,
	String = 32,
	Text = String,
	Binary = 64,
	All = 0x7F,
	Object = All,
	Variant = All,
	EntityKey = 128,
	Entity = EntityKey,
	/// <summary>
	/// Long carries Integer's bit plus 0x400, so a test for the Integer flag also matches Long.
	/// </summary>
	Long = Integer | 0x400,
	Int64 = Long,
	Number = Integer,
	Numeric = Integer | Decimal | 0x800,
	Image = 0x1000,
	Any = 0x2000,
	TimeSpan = 0x4000,
	IsValueNumber = Float | Decimal | Integer | Long | Number,
	Orderable = IsValueNumber | DateTime | String
}
