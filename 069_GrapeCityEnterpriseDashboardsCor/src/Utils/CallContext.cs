/*
 * Stores named values that follow the async call flow, through one AsyncLocal per name. GetData
 * returns null for a name never set.
 */
using System.Collections.Concurrent;
using System.Threading;

namespace GrapeCity.Enterprise.Dashboards.Core.Utils {
  public static class CallContext {
    public static void SetData (string name, object data) {
      // Setting a value changes it only for the current flow and the flows started from it after
      // this call. A new name adds a dictionary entry that is never removed.
      state.GetOrAdd (name, _ => new AsyncLocal<object> ()).Value = data;
    }
    public static object GetData (string name) {
      return state.TryGetValue (name, out AsyncLocal<object> info) ? info.Value : null;
    }
    private static ConcurrentDictionary<string, AsyncLocal<object>> state = new ConcurrentDictionary<string, AsyncLocal<object>> ();
  }
}
