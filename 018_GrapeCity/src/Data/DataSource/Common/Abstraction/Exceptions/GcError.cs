/*
 * An error record made of a code string and a dictionary of named details that callers fill by
 * chaining AddInfo.
 */
using System.Collections.Generic;

namespace GrapeCity.Data.DataSource.Common.Abstraction.Exceptions {
  public class GcError {
    public string errorCode;
    public IDictionary<string, object> data;

    public GcError(string errorCode) {
      this.errorCode = errorCode;
      this.data = new Dictionary<string, object>();
    }

    public GcError AddInfo(string name, object serializableData) {
      // Null becomes an empty string, and a repeated name overwrites the earlier value.
      this.data[name] = serializableData ?? string.Empty;
      return this;
    }
  }
}
