using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    /// <summary>
    /// Contract for attribute's formats
    /// </summary>
    public sealed class AttributeFormatsContract
    {
        /// <summary>
        /// Indicates whether we have display formats.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has display formats; otherwise, <c>false</c>.
        /// </value>
        public bool IsFixedFormat { get; set; }

        /// <summary>
        /// Gets or sets the format string mappings.
        /// </summary>
        /// <value>
        /// The format string mappings.
        /// </value>
        public List<AttributeFormatMapping> AvailableFormats { get; set; }
    }

    /// <summary>
    /// Class AttributeFormatMapping
    /// </summary>
    public sealed class AttributeFormatMapping
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeFormatMapping"/> class.
        /// </summary>
        public AttributeFormatMapping()
        {
        }

        /// <summary>
        /// Kept internal so only this assembly builds mappings with both strings at once;
        /// serializers use the public parameterless constructor and the setters.
        /// </summary>
        internal AttributeFormatMapping(string displayString, string formatString)
        {
            // No checks: either string may be null or empty and is stored as given.
            this.DisplayString = displayString;
            this.FormatString = formatString;
        }

        /// <summary>
        /// Gets or sets the display string.
        /// </summary>
        /// <value>
        /// The display string.
        /// </value>
        public string DisplayString { get; set; }

        /// <summary>
        /// Gets or sets the format string.
        /// </summary>
        /// <value>
        /// The format string.
        /// </value>
        public string FormatString { get; set; }
    }
}
