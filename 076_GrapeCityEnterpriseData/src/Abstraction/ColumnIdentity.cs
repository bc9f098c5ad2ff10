/*
 * Holds a table name and a column name; Clone returns a new instance with both strings assigned,
 * so editing the copy's properties leaves the original as it was.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;

    [Serializable]
    public class ColumnIdentity : ICloneable
    {
        public string TableName { get; set; }
        public string ColumnName { get; set; }

        public virtual object Clone()
        {
            var result = new ColumnIdentity()
            {
                TableName = TableName,
                ColumnName = ColumnName
            };
            return result;
        }
    }
}
