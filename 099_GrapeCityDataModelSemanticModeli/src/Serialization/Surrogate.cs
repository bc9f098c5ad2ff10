using System;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	/// <summary>
	/// Defines a mechanism for serializing and deserializing an object.
	/// </summary>
	/// <typeparam name="Type"></typeparam>
	public abstract class Surrogate<Type>
	{
		#region Fields

		private readonly SerializationManager<Type> _serializationManager;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the type of the supported element.
		/// </summary>
		protected internal abstract System.Type ObjectType { get; }

		/// <summary>
		/// Gets the element name of the supported element.
		/// </summary>
		protected internal abstract string ElementName { get; }

		/// <summary>
		/// Gets the element namespace of the supported element.
		/// </summary>
		protected abstract XmlNamespace XmlNamespace { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Deserializes an object of the supported type.
		/// </summary>
		/// <param name="reader">The reader to read from.</param>
		/// <returns>The object that was deserialized.</returns>
		public abstract object Read(LancerXmlReader reader);

		/// <summary>
		/// Serializes an object of the supported type.
		/// </summary>
		/// <param name="obj">The object to serialize.</param>
		/// <param name="writer">The writer to write to.</param>
		public abstract void Write(object obj, LancerXmlWriter writer);

		/// <summary>
		/// Initializes a new instance of the <see cref="Surrogate{Type}"/> class.
		/// </summary>
		protected Surrogate(SerializationManager<Type> serializationManager)
		{
			// The manager is kept so nested values can be handed to the surrogates registered for
			// their types.
			_serializationManager = serializationManager;
		}

		/// <summary>
		/// Get the serialization manager which contains this surrogate.
		/// </summary>
		public SerializationManager<Type> SerializationManager
		{
			get { return _serializationManager; }
		}

		#endregion
	}
}
