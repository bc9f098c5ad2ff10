/*
 * Builds model-validation exceptions whose message is looked up from a fixed code table, with
 * "{name}" placeholders filled from name/value pairs. The zero-, one- and two-pair constructors
 * all chain into the dictionary constructor. That constructor formats the text through the static
 * FormatMessage for the base Exception, then stores the code and every pair in Data. Callers can
 * therefore read ErrorCode or the Data entries instead of parsing the message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// An exception related to validation of a data analysis model.
    /// </summary>
    public sealed class IntegrityValidationException : Exception
    {
        #region Error message table

        /// <summary>
        /// The codes are not contiguous: 96016, 96017 and 96023 are absent, so using them produces
        /// the fallback text. Some templates need more than two values; for example, 96036 needs
        /// name1, name2, path1 and path2.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720")]
        private static readonly IReadOnlyDictionary<int, string> _errors = new Dictionary<int, string> {
            { 96001, "Id and name are missing on an entity."},
            { 96002, "Id is missing on entity '{name}'."},
            { 96003, "Name is missing on entity {id}."},
            { 96004, "Duplicated name '{name}' was found on entities {ids}."},
            { 96005, "Duplicated id {id} was found on more than one model items."},
            { 96006, "Id and name are missing on a relation."},
            { 96007, "Id is missing on relation '{name}'."},
            { 96008, "Name is missing on relation {id}."},
            { 96009, "Duplicated name '{name}' was found on relations {ids}."},
            { 96010, "Id and name are missing on an attribute of entity '{entityname}'."},
            { 96011, "Id is missing on attribute '{name}' of entity '{entityname}'."},
            { 96012, "Name is missing on attribute {id} of entity '{entityname}'."},
            { 96013, "Duplicated name '{name}' was found on attributes {ids} of entity '{entityname}'."},
            { 96014, "Model contains no entities."},
            { 96015, "Entity '{name}' contains no attributes."},
            { 96018, "Source attribute(s) of relation '{name}' are missing."},
            { 96019, "Target attribute(s) of relation '{name}' are missing."},
            { 96020, "Source attribute '{att}' of relation '{name}' is illegal."},
            { 96021, "Target attribute '{att}' of relation '{name}' is illegal."},
            { 96022, "One or more source attributes and target attributes of relation '{name}' are the same."},
            { 96024, "DataAnalysisModel is null."},
            { 96025, "Model is null."},
            { 96026, "DataSource is not configured."},
            { 96027, "ConnectionString of the dataSource is not configured."},
            { 96028, "Provider of the dataSource is not configured."},
            { 96029, "Referenced DSC document id of the dataSource is not configured."},
            { 96030, "Datasource type is unrecognizable."},
            { 96031, "Bi-direction cross filtering must be enabled on the one-to-one relation '{name}'."},
            { 96032, "Internal error. This code line should not be reached."},
            { 96033, "There are multiple direct relations between entity '{name1}' and entity '{name2}'."},
            { 96034, "Binding is not configured on entity '{name}'."},
            { 96035, "Binding is not configured on attribute '{name}' of entity '{entityname}'."},
            { 96036, "There are multiple paths between entity '{name1}' and entity '{name2}'. Path1 is '{path1}'. Path2 is '{path2}'."},
            { 96037, "Count of source and target attributes on relation '{name}' does not match."},
            { 96038, "Source attributes on relation '{name}' do not belong to the same entity."},
            { 96039, "Target attributes on relation '{name}' do not belong to the same entity."},
            { 96040, "Failed to deserialize: Attribute with id '{attid}' is not defined."},
            { 96041, "Source attribute is not configured in security filter '{filtername}'."},
            { 96042, "Source attribute '{attributename}' in security filter '{filtername}' does not belong to current data model."},
            { 96043, "Context property name is not configured in security filter '{filtername}'."},
            { 96044, "Relation validation: IsUnique flag required to be TRUE on '{attribute}' of the entity '{entity}'."},
            { 96045, "Relation validation: IsUnique flag required to be TRUE on '{attribute1}' of the entity '{entity1}' and '{attribute2}' of the entity '{entity2}'."}
        };

        #endregion

        /// <summary>
        /// Gets the error code of the exception.
        /// </summary>
        public int ErrorCode { get; }

        /// <summary>
        /// A bare null is unambiguous here because no constructor takes an Exception, so it
        /// resolves to the dictionary overload and the template is used unsubstituted.
        /// </summary>
        internal IntegrityValidationException(int errorCode)
            : this(errorCode, null)
        {
        }

        internal IntegrityValidationException(int errorCode, string name1, string value1)
            : this(errorCode, new Dictionary<string, string> { { name1, value1 } })
        {
        }

        /// <summary>
        /// This fits two-placeholder templates such as 96033 (name1, name2) or 96044 (attribute,
        /// entity). Passing the same name twice makes the initializer throw ArgumentException.
        /// </summary>
        internal IntegrityValidationException(int errorCode, string name1, string value1, string name2, string value2)
            : this(errorCode, new Dictionary<string, string> { { name1, value1 }, { name2, value2 } })
        {
        }

        /// <summary>
        /// Every other constructor ends here, and it accepts any number of pairs. Four-placeholder
        /// messages like 96036 or 96045 must be built by passing a dictionary directly.
        /// </summary>
        internal IntegrityValidationException(int errorCode, IReadOnlyDictionary<string, string> paramValues)
            : base(FormatMessage(errorCode, paramValues))
        {
            // ErrorCode is set after the message has already been fixed by the base constructor,
            // so it plays no part in the formatting.
            this.ErrorCode = errorCode;
            // The code is stored as a string under "_errCode" first, so it always takes that Data
            // slot ahead of any parameter with the same key.
            this.Data.Add("_errCode", errorCode.ToString());
            if (paramValues != null)
            {
                foreach (var kv in paramValues)
                {
                    // Data.Add throws on an existing key, so this check silently drops a parameter
                    // whose key is already present, for example one named "_errCode".
                    if (!this.Data.Contains(kv.Key))
                    {
                        this.Data.Add(kv.Key, kv.Value);
                    }
                }
            }
        }

        /// <summary>
        /// This runs during the base constructor call, which is why it is static. Example: 96004
        /// with name="Customer" and ids="1, 2" gives "Duplicated name 'Customer' was found on
        /// entities 1, 2." A key of "Name" would not match "{name}" and would leave the placeholder
        /// in the text.
        /// </summary>
        private static string FormatMessage(int errorCode, IReadOnlyDictionary<string, string> paramValues)
        {
            if (_errors.TryGetValue(errorCode, out var errMsg))
            {
                if (paramValues != null)
                {
                    foreach (var kv in paramValues)
                    {
                        // Each pair replaces every occurrence of its placeholder. A pair with no
                        // matching placeholder leaves the text unchanged, and a null value removes
                        // the placeholder.
                        errMsg = errMsg.Replace("{" + kv.Key + "}", kv.Value);
                    }

                    return errMsg;
                }
                else
                {
                    return errMsg;
                }
            }
            else
            {
                // This is returned for any code not in the table, whatever pairs were given, and
                // the pairs still reach Data in the constructor.
                return "(No error messages)";
            }
        }
    }
}
