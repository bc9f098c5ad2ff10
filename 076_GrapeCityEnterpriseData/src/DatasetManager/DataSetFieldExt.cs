/*
 * Extends a data set field with a ShouldOutput flag. The copy constructor copies each listed
 * property value from an existing field and takes the flag from its second argument.
 */
using GrapeCity.Enterprise.Data.Abstraction;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal class DataSetFieldExt : DataSetField
    {
        public bool ShouldOutput { get; set; }

        public DataSetFieldExt() : base() { }

        public DataSetFieldExt(DataSetField field, bool shouldOutput)
        {
            Aggregation = field.Aggregation;
            DataField = field.DataField;
            Description = field.Description;
            FieldType = field.FieldType;
            Name = field.Name;
            ShouldOutput = shouldOutput;
            TableName = field.TableName;
            TypeName = field.TypeName;
        }
    }
}
