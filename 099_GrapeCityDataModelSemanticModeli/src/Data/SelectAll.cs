/*
 * Recognizes a select-all marker given alone or as the only element of an array.
 */
namespace GrapeCity.DataModel.SemanticModeling.Data;
public class SelectAll :  MarshalByRefObject
{
	public static bool IsSelectAll(object? obj)
	{
		if (obj is object?[] values)
		{
			return values.Length == 1 && values[0] is SelectAll;
		}
		return obj is SelectAll;
	}
}
