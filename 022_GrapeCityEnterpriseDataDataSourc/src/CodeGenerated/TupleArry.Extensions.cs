using System.CodeDom.Compiler;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
	[GeneratedCodeAttribute("ValueTupleListClassExtensionsGenerator", "1.0")]
	public static partial class TupleArrayUtility
	{
	}
}
