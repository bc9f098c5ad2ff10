/*
 * Refers to a data source used by a query through its name and Id; Clone copies both strings into
 * a new instance.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;

    [Serializable]
    public class DataSetQuerySource : ICloneable
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public virtual object Clone()
        {
            var result = new DataSetQuerySource()
            {
                Name = Name,
                Id = Id,
            };
            return result;
        }
    }
}
