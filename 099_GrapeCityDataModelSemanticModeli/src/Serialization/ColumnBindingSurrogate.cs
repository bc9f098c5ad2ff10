/*
 * Writes a ColumnBinding as a Column element whose Name is its only XML attribute, and reads that
 * form back.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class ColumnBindingSurrogate : Surrogate<SemanticModel>
    {
        private const string NameProperty = "Name";

        public ColumnBindingSurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override System.Type ObjectType
        {
            get { return typeof(ColumnBinding); }
        }

        protected internal override string ElementName
        {
            get { return BindingType.Column.ToString(); }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.SemanticModelNamespace; }
        }

        public override object Read(LancerXmlReader reader)
        {
            // Unlike surrogates that call ReadStartElement, this one only checks the current
            // node's name and namespace, and it returns null on a mismatch.
            if (reader.CurrentNodeName != ElementName
                || !reader.CheckCurrentNodeNamespace(XmlNamespace))
            {
                return null;
            }

            var columnBinding = new ColumnBinding();
            // The first XML attribute is taken as the name without checking its name, then Skip
            // moves past the whole Column element. Write emits Name as the only attribute, so the
            // two agree.
            reader.MoveToNextAttribute();
            columnBinding.Name = reader.ReadStringValue(XmlNamespace);
            reader.Skip();
            return columnBinding;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var columnBinding = (ColumnBinding)obj;

            writer.WriteStartElement(XmlNamespace, ElementName);

            writer.WriteAttribute(XmlNamespace, NameProperty, columnBinding.Name);

            writer.WriteEndElement();
        }
    }
}
