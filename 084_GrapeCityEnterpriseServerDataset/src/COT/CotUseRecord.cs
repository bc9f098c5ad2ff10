/*
 * A storage record holding only a required, indexed CotKey; Clone copies that key.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Dataset.COT;

public class CotUseRecord : ICloneable
{
    [Required, Index(true)]
    public string? CotKey { get; set; }

    public object Clone()
    {
        return new CotUseRecord {CotKey = CotKey};
    }
}
