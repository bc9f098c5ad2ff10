/*
 * Builds a 693-slot object array from one input, filling slot i with the result of invoking entry
 * i of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
  /// <summary>
  /// 把复合类型实例转为数组类型；
  /// </summary>
  public static partial class TupleArrayUtility
  {
    private sealed partial class ag<Tin>
    {
      internal object[] gtu(Tin r)
      {
        var values = new object[693];
        for (var i = 0; i < values.Length; i++)
        {
          // f needs at least 693 entries, or this indexing throws.
          values[i] = f[i].Invoke(r);
        }
        return values;
      }
    }
  }
}
