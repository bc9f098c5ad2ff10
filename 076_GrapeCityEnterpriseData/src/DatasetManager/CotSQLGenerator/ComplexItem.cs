namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
	/// <summary>
	/// 复杂元素
	/// </summary>
	internal class ComplexItem : Item
	{

	}
}
