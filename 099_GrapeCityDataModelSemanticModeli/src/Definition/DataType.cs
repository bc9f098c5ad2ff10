namespace GrapeCity.DataModel.SemanticModeling.Definition;

/// <summary>
/// All (0x7F) covers the seven types valued 1 to 64; EntityKey (128) lies outside All.
/// </summary>
[Flags]
public enum DataType : int
{
	Null = 0,
	DateTime = 1,
	Float = 2,
	Decimal = 4,
	Integer = 8,
	Boolean = 16,
	String = 32,
	Binary = 64,
	All = 0x7F,
	EntityKey = 128
}
