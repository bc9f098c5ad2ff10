using System.Xml;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using System.Xml.Schema;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
	internal class Validation
	{
		#region Private Fields

		private const string LineInfoFormat = "In Line {0} at Position {1}: {2}";
		private const string TraceWarningFormat = "Warning: {0}";
		private const string TraceErrorFormat = "Error: {0}";

		#endregion

		#region Methods

		/// <summary>
		/// Wraps the specified source XmlReader into an XmlReader which validates the XML being read and 
		/// calls the specified XmlReaderSettings ValidationEventHandler.
		/// </summary>
		/// <param name="source">XmlReader to validate</param>
		/// <param name="settings">XmlReader settings</param>
		/// <param name="schemas">the schemas to validate against</param>
		/// <param name="listener">the validation event listener</param>
		/// <returns>the new wrapped validation reader</returns>
		public static XmlReader Wrap(XmlReader source, LancerXmlReaderSettings settings, XmlSchemaSet schemas, out ValidationEventListener listener)
		{
			// Works on a clone so the source reader's settings are left unchanged.
			XmlReaderSettings baseSettings = source.Settings.Clone();

			if (settings != null)
			{
				// With no settings the validation type stays as it was on the source reader.
				baseSettings.ValidationType = settings.ValidationType;
			}

			baseSettings.Schemas = schemas;
			// Warnings are always requested; the listener decides whether they are suppressed.
			baseSettings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;

			listener = new ValidationEventListener();
			listener.Handler = settings != null ? settings.ValidationEventHandler : null;
			baseSettings.ValidationEventHandler += listener.OnValidationEvent;

			// The returned reader validates as it reads, so schema errors surface during
			// deserialization, not up front.
			return XmlReader.Create(source, baseSettings);
		}

		/// <summary>
		/// Wraps the specified exception in an SerializationException exception.
		/// </summary>
		/// <param name="message">the basic validation error message </param>
		/// <param name="exception">the exception to wrap</param>
		/// <returns>the wrapped exception</returns>
		private static SerializationException WrapException(string message, System.Exception exception)
		{
			return new SerializationException(message, exception);
		}

		/// <summary>
		/// render the base message with line information if possible.
		/// </summary>
		/// <param name="lineInfo">the xml transfer that providing the position information.</param>
		/// <param name="baseMessage">the basic error message.</param>
		/// <returns></returns>
		private static string FormatMessage(IXmlLineInfo lineInfo, string baseMessage)
		{
			// Senders that do not implement IXmlLineInfo give the plain message, with no position.
			if (lineInfo == null)
			{
				return baseMessage;
			}
			else
			{
				return string.Format(LineInfoFormat, lineInfo.LineNumber, lineInfo.LinePosition, baseMessage);
			}
		}
		/// <summary>
		/// Represents the method handle events occurred when performing XML validation.
		/// </summary>
		public class ValidationEventListener
		{
			/// <summary>
			/// Gets or sets the schema validation event handler
			/// </summary>
			public ValidationEventHandler Handler = null;

			/// <summary>
			/// Gets/Sets whether to suppress warning messages during loading or not.
			/// </summary>
			public bool SuppressWarnings;

			/// <summary>
			/// When XmlReader encounter the error in reading semantic model xml file, 
			/// it will trigger a LancerSchemaValidationEventHandler, we can record the error.
			/// </summary>
			/// <param name="sender">the message sender</param>
			/// <param name="args">the parameter object of validation</param>
			public void OnValidationEvent(object sender, ValidationEventArgs args)
			{
				IXmlLineInfo lineInfo = sender as IXmlLineInfo;
				// Error and warning events both log before the handler, so the trace records them
				// even when a handler is set.
				string message ="";
				switch (args.Severity)
				{
					case XmlSeverityType.Error:
						message = FormatMessage(lineInfo, string.Format("Loading Error: {0}", args.Message));
						DiagContext.SemanticModeling.TraceError(message);
						break;

					case XmlSeverityType.Warning:
						message = FormatMessage(lineInfo, string.Format("Loading Warning: {0}", args.Message));
						DiagContext.SemanticModeling.TraceWarning(message);
						if (SuppressWarnings)
						{
							// A suppressed warning is logged but never reaches the handler.
							return;
						}
						break;

					default:
						throw new System.ArgumentOutOfRangeException("args", args.Severity, "Specified XmlSeveretyType is not supported.");
				}

				// With a handler, errors go to it and do not throw; with none, errors throw and
				// warnings are only logged.
				if (Handler != null)
				{
					Handler(sender, args);
				}
				else if (args.Severity == XmlSeverityType.Error)
				{
					throw WrapException(message, args.Exception);
				}
			}
		}
		#endregion
	}
}
