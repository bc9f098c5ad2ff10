/*
 * Mutable ILocalAttribute holding a column's name, quoted binding and CLR type name.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity
{
	public class LocalAttributeImpl : ILocalAttribute
	{
		public string Name { get; set; }
		public string Binding { get; set; }
		public string CLRDataTypeName { get; set; }
	}
}
