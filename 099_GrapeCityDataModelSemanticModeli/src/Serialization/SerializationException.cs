using System;
using System.Runtime.Serialization;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// The exception that is thrown when there is an error during the serialization
/// or deserialization.
/// </summary>
[Serializable]
public class SerializationException : LancerException
{
    private static class Serialization
    {
        public const string LineNumber = "LineNumber";
        public const string LinePosition = "LinePosition";
    }

    /// <summary>
    /// -1 means the location is unknown. Exceptions raised while writing keep both fields at -1.
    /// </summary>
    private int _lineNumber = -1;
    private int _linePosition = -1;

    /// <summary>
    /// Initializes a new instance of the <see cref="SerializationException"/> class.
    /// </summary>
    public SerializationException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SerializationException"/> class with a
    /// specified error message.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    public SerializationException(string? message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SerializationException"/> class with a
    /// specified error message and a reference to the inner exception that is the cause of
    /// this exception.
    /// </summary>
    /// <param name="message">
    /// The message that describes the error.
    /// </param>
    /// <param name="innerException">
    /// The exception that is the cause of the current exception, or a null reference
    /// (Nothing in Visual Basic) if no inner exception is specified.
    /// </param>
    public SerializationException(string? message, Exception? innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SerializationException"/> class with serialized data.
    /// </summary>
    /// <param name="info">
    /// The <see cref="SerializationInfo"/> object that holds the serialized object data
    /// about the exception being thrown.
    /// </param>
    /// <param name="context">
    /// The <see cref="StreamingContext"/> object that contains the contextual information
    /// about the source or destination.
    /// </param>
    protected SerializationException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        // These keys must match the ones written in GetObjectData, or deserializing the exception
        // throws.
        _lineNumber = info.GetInt32(Serialization.LineNumber);
        _linePosition = info.GetInt32(Serialization.LinePosition);
    }

    /// <inheritdoc />
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue(Serialization.LineNumber, _lineNumber);
        info.AddValue(Serialization.LinePosition, _linePosition);
    }

    private string ErrorLocation
    {
        get
        {
            // Either value being known is enough to report a location. For example, line 3 with
            // position -1 gives "Error occured at line 3, position -1.".
            if (this.LineNumber != -1 || this.LinePosition != -1)
            {
                return string.Format("Error occured at line {0}, position {1}.", this.LineNumber, this.LinePosition);
            }

            return string.Empty;
        }
    }

    /// <inheritdoc />
    public override string Message
    {
        get
        {
            string errorLocation = this.ErrorLocation;
            if (!string.IsNullOrEmpty(errorLocation))
            {
                // The location is added each time Message is read. base.Message itself never
                // contains it.
                return base.Message + " " + errorLocation;
            }

            return base.Message;
        }
    }

    /// <summary>
    /// Gets or sets the line number of the file where the error occurred.
    /// </summary>
    public int LineNumber
    {
        get { return _lineNumber; }
        set { _lineNumber = value; }
    }

    /// <summary>
    /// Gets or sets the line position of the file where the error occurred.
    /// </summary>
    public int LinePosition
    {
        get { return _linePosition; }
        set { _linePosition = value; }
    }
}
