/*
 * Adds name-based, culture-invariant value access to ADO.NET readers. ReadAll yields the same
 * reader object once per row, so a yielded record is only valid until the next iteration advances
 * it. The getters look up the column ordinal by name and then convert the raw value.
 */
using System.Data;
using System.Globalization;
namespace GrapeCity.DataModel.SemanticModeling.Data;
public static class DataExtensions
{
	public static IEnumerable<System.Data.IDataRecord> ReadAll(this System.Data.IDataReader reader)
	{
		while (reader.Read())
		{
			yield return reader;
		}
	}
	public static string GetString(this System.Data.IDataRecord record, string name)
	{
		return Convert.ToString(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture)!;
	}
	public static int GetInt32(this System.Data.IDataRecord record, string name)
	{
		return Convert.ToInt32(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);
	}
	public static bool GetBoolean(this System.Data.IDataRecord record, string name)
	{
		return Convert.ToBoolean(record.GetValue(record.GetOrdinal(name)), CultureInfo.InvariantCulture);
	}
	public static bool IsDBNull(this System.Data.IDataRecord record, string name)
	{
		return record.GetValue(record.GetOrdinal(name)) == DBNull.Value;
	}
}
