using System;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling
{
	/// <summary>
	/// Represents a semantic model definition that can be saved and restored from XML data source.
	/// </summary>
	public sealed class SemanticModelDefinition
	{
		/// <summary>
		/// Initializes a new instance of the Eyrie's semantic definition.
		/// </summary>
		public SemanticModelDefinition()
		{
			_manager = new SemanticModelSerializationManager();
			// Handlers are attached here so that every constructor, including those that call
			// Load, has them in place.
			_manager.DataSourceViewReaderResolve += OnDataSourceViewReaderResolve;
			_manager.DataSourceViewWriterResolve += OnDataSourceViewWriterResolve;
		}

		/// <summary>
		/// Instance constructor.
		/// </summary>
		/// <param name="isreadonly">Whether loaded semantic models are made read-only.</param>
		public SemanticModelDefinition(bool isreadonly)
			: this()
		{
			// Runs after this(), so the flag is already set when the chained stream constructor
			// calls Load.
			this._isReadOnlyModel = isreadonly;
		}

		/// <summary>
		/// Initializes a new instance of the SemanticModelDefinition with a given Eyrie's semantic model.
		/// </summary>
		/// <param name="model">Eyrie's semantic model.</param>
		public SemanticModelDefinition(SemanticModel model) : this()
		{
			if (model == null)
				throw new ArgumentNullException("model");

			_model = model;
			// This constructor chains only to the parameterless one, so the flag is false and the
			// given model is made writable.
			_model.IsReadOnly = _isReadOnlyModel;
		}

		/// <summary>
		/// Initializes a new instance of the SemanticModelDefinition with a given source file.
		/// </summary>
		/// <param name="file">Source file to load a semantic model definition from.</param>
		public SemanticModelDefinition(FileInfo file): this()
		{
			Load(file);
		}

		/// <summary>
		/// Initializes a new instance of the SemanticModelDefinition with a given stream.
		/// </summary>
		/// <param name="source">Source stream to load a semantic model definition from.</param>
		public SemanticModelDefinition(Stream source): this()
		{
			Load(source);
		}

		/// <summary>
		/// Initializes a new instance of the SemanticModelDefinition with a given stream.
		/// </summary>
		/// <param name="source">Source stream to load a semantic model definition from.</param>
		/// <param name="isReadOnly">Whether the loaded semantic model is made read-only.</param>
		public SemanticModelDefinition(Stream source, bool isReadOnly): this(isReadOnly)
		{
			Load(source);
		}

		/// <summary>
		/// A semantic model which project resides in.
		/// </summary>
		public SemanticModel Model
		{
			get { return _model; }
		}

		/// <summary>
		/// Data source view providers. These providers are associated with IDataSourceView implementations.
		/// </summary>
		public IDataSourceViewProvider DataSourceViewProvider
		{
			get { return _dataSourceViewProvider; }
		}

		/// <summary>
		/// Loads a semantic model from the given source file.
		/// </summary>
		/// <param name="file">Source file to load a semantic model definition from.</param>
		public void Load(FileInfo file)
		{
			Load(file, null);
		}

		/// <summary>
		/// Loads a semantic model from the given source file.
		/// </summary>
		/// <param name="file">Source file to load a semantic model definition from.</param>
		/// <param name="settings">Settings used by XMLReader to load source file.</param>
		public void Load(FileInfo file, LancerXmlReaderSettings settings)
		{
			if (file == null)
				throw new ArgumentNullException("file");

			using(FileStream fileStream = file.OpenRead())
			{
				this.Load(fileStream, settings);
			}
		}

		/// <summary>
		/// Loads a semantic model from the given source stream.
		/// </summary>
		/// <param name="source">Source stream to load a semantic model definition from.</param>
		public void Load(Stream source)
		{
			Load(source, null);
		}

		/// <summary>
		/// Loads a semantic model from the given source stream.
		/// </summary>
		/// <param name="source">Source stream to load a semantic model definition from.</param>
		/// <param name="settings">Settings used by XMLReader to load source file.</param>
		public void Load(Stream source, LancerXmlReaderSettings settings)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			using (var reader = new LancerXmlReader(source, settings))
			{
				// A document is read only when its current node is in the semantic modeling target
				// namespace. Otherwise SerializationException is thrown and the previous model is
				// kept.
				if (reader.CheckCurrentNodeNamespace(new XmlNamespace(Resources.Schema.SemanticModeling.TargetNamespace)))
				{
					this._model = _manager.Read(reader);
					// Applied after every load, overriding whatever read-only state the read
					// produced.
					_model.IsReadOnly = _isReadOnlyModel;
				}
				else
				{
					throw new SerializationException("The default schema is not valid or it's not specified.");
				}
			}
		}

		/// <summary>
		/// Saves a semantic model to the given target file.
		/// </summary>
		/// <param name="file">Target file to save semantic model data to.</param>
		public void Save(FileInfo file)
		{
			if (file == null)
				throw new ArgumentNullException("file");

			// FileMode.Create truncates an existing file before writing.
			using(FileStream target = file.Open(FileMode.Create))
			{
				Save(target);
			}
		}

		/// <summary>
		/// Saves a semantic model to the given target stream.
		/// </summary>
		/// <param name="target">Target stream to save a semantic model definition to.</param>
		public void Save(Stream target)
		{
			if (target == null)
				throw new ArgumentNullException("target");

			Stream stream = target;
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;

			// Disposing the writer flushes it. CloseOutput stays at its default of false, so the
			// caller's stream is left open.
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				Save(writer);
			}
		}

		void Save(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// Requires a model from a constructor or an earlier Load; otherwise _model is null.
			bool acutalIsReadOnly = _model.IsReadOnly;
			// The finally block restores the caller's flag even when writing throws.
			try
			{
				// Assure read-only before writing
				_model.IsReadOnly = true;
				_manager.Write(_model, new LancerXmlWriter(writer));
			}
			finally
			{
				// Restore the actual value
				_model.IsReadOnly = acutalIsReadOnly;
			}
		}

		IDataSourceViewReader OnDataSourceViewReaderResolve(object sender, Serialization.ResolveEventArgs args)
		{
			// The provider is created lazily on the first read or write event and then reused,
			// whatever Provider later events name.
			if (this._dataSourceViewProvider == null)
			{
				this.InstantiateDataSourceViewProvider(args.Provider);
			}

			// Creation can fail and leave the provider null. In that case null is returned, and
			// the next event tries again.
			if (_dataSourceViewProvider == null)
				return null;

			return _dataSourceViewProvider.CreateReader();
		}

		IDataSourceViewWriter OnDataSourceViewWriterResolve(object sender, Serialization.ResolveEventArgs args)
		{
			if (this._dataSourceViewProvider == null)
			{
				this.InstantiateDataSourceViewProvider(args.Provider);
			}

			if (_dataSourceViewProvider == null)
				return null;

			return _dataSourceViewProvider.CreateWriter();
		}

		private void InstantiateDataSourceViewProvider(string provider)
		{
			try
			{
				// A null or empty provider name selects the relational provider.
				if (String.IsNullOrEmpty(provider))
				{
					provider = "GrapeCity.DataModel.RelationalProvider.RelationalDataSourceViewProvider, GrapeCity.DataModel.RelationalProvider";
				}
				// Any failure in resolving or creating the type is caught and traced, and leaves
				// the provider null instead of propagating.
				Type providerType = Type.GetType(provider, false, true);
				// CreateInstance needs a public parameterless constructor. A type that does not
				// implement IDataSourceViewProvider gives null without an exception.
				this._dataSourceViewProvider = providerType.Assembly.CreateInstance(providerType.FullName) as IDataSourceViewProvider;
			}
			catch(Exception ex)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("There was an error on attempt to resolve a reference to data source view provider type: {0}.", provider);
				sb.AppendLine();
				sb.AppendLine(ex.Message);
				DiagContext.SemanticModeling.TraceError(sb.ToString());
			}
		}

		SemanticModel _model;
		IDataSourceViewProvider _dataSourceViewProvider;
		readonly SemanticModelSerializationManager _manager;
		readonly bool _isReadOnlyModel;
	}
}
