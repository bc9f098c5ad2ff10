using System;
using System.Linq;
using Novell.Directory.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    /// <summary>
    /// The directory attribute
    /// </summary>
    internal sealed class DirectoryAttribute
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <value>
        /// The values.
        /// </value>
        public sbyte[][] Values { get; private set; }

        /// <summary>
        /// Gets the string values.
        /// </summary>
        /// <value>
        /// The string values.
        /// </value>
        public string[] StringValues { get; private set; }


        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        public int Count { get { return StringValues.Length; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryAttribute" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="values">The values.</param>
        /// <param name="stringValues">The string values.</param>
        public DirectoryAttribute(string name, sbyte[][] values, string[] stringValues)
        {
            Name = name;
            Values = values;
            StringValues = stringValues;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Renders as {name:v1;v2} for logging.
            return string.Format("{{{0}:{1}}}", Name, string.Join(";", StringValues));
        }
    }
}
