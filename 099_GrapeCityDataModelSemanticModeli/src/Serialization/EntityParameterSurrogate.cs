/*
 * Converts a single EntityParameter to and from an EntityParameter XML element. Read takes Name
 * and ID from attributes, then walks the child elements by name. It hands Value and DefaultValue
 * to the Expression surrogate and ValidValues to its own surrogate, each fetched from the shared
 * SerializationManager. Write emits the same layout: it always writes Name, ID and Type, and
 * writes each other child only when it carries a value. Value and DefaultValue are wrapped in an
 * element of that name around the nested expression, while ValidValues is written without a
 * wrapper.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    using GrapeCity.DataModel.SemanticModeling.Diagnostics;
    internal class EntityParameterSurrogate : Surrogate<SemanticModel>
    {
        private const string EntityParameterElement = "EntityParameter";
        private const string NameProperty = "Name";
        private const string IdProperty = "ID";
        private const string TypeProperty = "Type";
        private const string ValueProperty = "Value";
        private const string PromptProperty = "Prompt";
        private const string DefaultValueProperty = "DefaultValue";
        private const string AllowNullProperty = "AllowNull";
        private const string ValidValuesProperty = "ValidValues";

        public EntityParameterSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(EntityParameter);
        protected internal override string ElementName => EntityParameterElement;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

        /// <summary>
        /// Returns null, without building anything, when the reader is not on an EntityParameter
        /// start element in the semantic model namespace, so a caller can tell a miss from an empty
        /// parameter.
        /// </summary>
        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var entityParameter = new EntityParameter();

                // Attribute pass: unknown attribute names are only traced, since an attribute has
                // no subtree to skip.
                while (reader.MoveToNextAttribute())
                {
                    switch (reader.CurrentNodeName)
                    {
                        case NameProperty:
                            entityParameter.Name = reader.ReadStringValue(XmlNamespace);
                            break;
                        case IdProperty:
                            entityParameter.Id = reader.ReadGuidStartsWithGValue(XmlNamespace);
                            break;
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                            break;
                    }
                }

                // The child pass dispatches on the element name, so children may arrive in any
                // order; an absent element leaves whatever the new EntityParameter already holds.
                while (reader.MoveToNextDescendant())
                {
                    switch (reader.CurrentNodeName)
                    {
                        case TypeProperty:
                            entityParameter.Type = reader.ReadEnumElement<DataType>(XmlNamespace, TypeProperty);
                            break;
                        case ValueProperty:
                            // Value is a wrapper: step into it, move onto the nested Expression
                            // element, let the Expression surrogate consume it, then advance and
                            // close the wrapper so the loop resumes at the next sibling.
                            reader.ReadStartElement(XmlNamespace, ValueProperty);
                            reader.MoveToNextDescendant();
                            {
                                var valueSurrogate = SerializationManager.GetSurrogate(typeof(Expression));
                                entityParameter.Value = (Expression)valueSurrogate.Read(reader);
                                reader.MoveToNextDescendant();
                                reader.ReadEndElement();
                            }
                            break;
                        case PromptProperty:
                            entityParameter.Prompt = reader.ReadStringElement(XmlNamespace, PromptProperty);
                            break;
                        case DefaultValueProperty:
                            // Same wrapper steps as Value, applied to DefaultValue.
                            reader.ReadStartElement(XmlNamespace, DefaultValueProperty);
                            reader.MoveToNextDescendant();
                            {
                                var valueSurrogate = SerializationManager.GetSurrogate(typeof(Expression));

                                entityParameter.DefaultValue = (Expression)valueSurrogate.Read(reader);
                                reader.MoveToNextDescendant();
                                reader.ReadEndElement();
                            }
                            break;
                        case AllowNullProperty:
                            entityParameter.AllowNull = reader.ReadBooleanElement(XmlNamespace, AllowNullProperty);
                            break;
                        case ValidValuesProperty:
                            {
                                var validValuesSurrogate = SerializationManager.GetSurrogate(typeof(ValidValues));

                                entityParameter.ValidValues = (ValidValues)validValuesSurrogate.Read(reader);
                                // Sets the back-link from the freshly read ValidValues to the
                                // parameter that owns it, since ValidValues is read on its own
                                // without a wrapper.
                                entityParameter.ValidValues.ParentParameter = entityParameter;
                                break;
                            }
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                            // Skip moves past the whole unrecognized subtree so its descendants
                            // are not mistaken for this parameter's children.
                            reader.Skip();
                            break;
                    }
                }

                // Consumes the closing EntityParameter tag so the caller's reader sits after this
                // element.
                reader.ReadEndElement();
                return entityParameter;
            }
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            // Expects obj to be an EntityParameter; the cast throws InvalidCastException
            // otherwise.
            var entityParameter = (EntityParameter)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            writer.WriteAttribute(XmlNamespace, NameProperty, entityParameter.Name);
            writer.WriteGuidStartsWithGAttribute(XmlNamespace, IdProperty, entityParameter.Id);
            // Type is always written, unlike the optional children below.
            writer.WriteElement(XmlNamespace, TypeProperty, entityParameter.Type);

            if (entityParameter.Value != null)
            {
                writer.WriteStartElement(XmlNamespace, ValueProperty);
                // The surrogate is chosen by the runtime type of Value, and its output is nested
                // inside the Value wrapper that Read unwraps.
                var valueSurrogate = SerializationManager.GetSurrogate(entityParameter.Value.GetType());
                valueSurrogate.Write(entityParameter.Value, writer);
                writer.WriteEndElement();
            }

            // Prompt is left out when null or empty, so on read the new parameter keeps whatever
            // Prompt it starts with.
            if (!string.IsNullOrEmpty(entityParameter.Prompt))
                writer.WriteElement(XmlNamespace, PromptProperty, entityParameter.Prompt);

            if (entityParameter.DefaultValue != null)
            {
                writer.WriteStartElement(XmlNamespace, DefaultValueProperty);
                var valueSurrogate = SerializationManager.GetSurrogate(entityParameter.DefaultValue.GetType());
                valueSurrogate.Write(entityParameter.DefaultValue, writer);
                writer.WriteEndElement();
            }

            // AllowNull is nullable: no element is written when it has no value, and a written
            // element holds true or false.
            if (entityParameter.AllowNull.HasValue)
                writer.WriteElement(XmlNamespace, AllowNullProperty, entityParameter.AllowNull.Value);

            // ValidValues goes out without a wrapper, matching Read, which expects the ValidValues
            // element directly among the children.
            if (entityParameter.ValidValues != null)
            {
                var validValuesSurrogate = SerializationManager.GetSurrogate(entityParameter.ValidValues.GetType());
                validValuesSurrogate.Write(entityParameter.ValidValues, writer);
            }
            writer.WriteEndElement();
        }
    }
}
