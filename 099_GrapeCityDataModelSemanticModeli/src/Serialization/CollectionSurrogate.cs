/*
 * Supplies the shared Read and Write for surrogates whose XML form is a wrapper element around a
 * sequence of item elements. Read resolves a surrogate for each child by its element name and
 * collects the results into a List of ItemType. Write resolves a surrogate for each item by its
 * runtime type, and it emits the wrapper only when there is at least one item.
 */
using System.Collections.Generic;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    /// <summary>
    /// CollectionSurrogate read <i>repeated XmlElements with different element names</i>
    /// and returns a list of them.
    /// </summary>
    public abstract class CollectionSurrogate<CollectionType, ItemType> : Surrogate<CollectionType>
    {
        protected CollectionSurrogate(SerializationManager<CollectionType> serializationManager)
            : base(serializationManager) { }

        /// <inheritdoc />
        public override object Read(LancerXmlReader reader)
        {
            if (!reader.ReadStartElement(XmlNamespace, ElementName))
            {
                return null;
            }

            var list = new List<ItemType>();
            while (reader.MoveToNextDescendant())
            {
                var surrogate = SerializationManager.GetSurrogate(reader.CurrentNodeName);
                // The cast to ItemType throws if a child's surrogate returns an object of another
                // type.
                list.Add((ItemType)surrogate.Read(reader));
            }

            reader.ReadEndElement();

            return list;
        }

        /// <inheritdoc />
        public override void Write(object obj, LancerXmlWriter writer)
        {
            var enumerator = ((System.Collections.IEnumerable)obj).GetEnumerator();
            // Calling MoveNext once before opening the wrapper means an empty collection produces
            // no wrapper element at all, not an empty one.
            if (enumerator.MoveNext())
            {
                writer.WriteStartElement(XmlNamespace, ElementName);

                do
                {
                    var surrogate = SerializationManager.GetSurrogate(enumerator.Current.GetType());
                    surrogate.Write(enumerator.Current, writer);
                } while (enumerator.MoveNext());

                writer.WriteEndElement();
            }
        }
    }
}
