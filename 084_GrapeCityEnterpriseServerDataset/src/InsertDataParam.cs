/*
 * Holds rows to insert into a dataset, together with column names and an overwrite flag; IsValid
 * rejects only an empty row list and checks nothing else.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class InsertDataParam
    {
        public string DatasetId { get; set; }
        public List<string> Columns { get; set; }
        public List<List<object>> Rows { get; set; }
        public bool Overwrite { get; set; }

        public bool IsValid()
        {
            if (this.Rows.Count == 0) {
                return false;
            }
            return true;
        }
    }
}
