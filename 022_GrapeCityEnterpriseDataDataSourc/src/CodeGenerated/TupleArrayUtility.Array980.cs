/*
 * Turns one input item into a 980-element object array by calling the delegate at each index of
 * the supplied list on that item, through a helper instance that holds the list.
 */
#nullable disable
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
  public static partial class TupleArrayUtility
  {
    private sealed partial class ag<Tin>
    {
      internal object[] Evaluate980(Tin r)
      {
        object[] values = new object[980];
        // The list needs at least 980 delegates, called once each in index order, and any later
        // entries are ignored.
        for (int i = 0; i < 980; i++)
          values[i] = f[i](r);
        return values;
      }
    }

    public static object[] To980<Tin>(
      Tin tupleItem,
      System.Collections.Generic.List<System.Func<Tin, object>> f)
    {
      TupleArrayUtility.ag<Tin> ag = new TupleArrayUtility.ag<Tin>();
      ag.f = f;
      Tin tupleItem1 = tupleItem;
      return ag.Evaluate980(tupleItem1);
    }
  }
}
