/*
 * Builds auto-model-building exceptions whose message comes from a fixed table keyed by error
 * code, with "{name}" placeholders filled from name/value pairs. Each constructor reaches the
 * static FormatMessage, directly or by chaining, so the text exists before the base Exception is
 * built. The dictionary-based constructor also copies the code and the pairs into Data, so callers
 * can read them without parsing the message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Analysis.Modeling.Abstractions
{
    /// <summary>
    /// An exception related to auto model building.
    /// </summary>
    public sealed class AutoModelBuilderException : Exception
    {
        #region Error message table

        /// <summary>
        /// Placeholder names in these templates are matched exactly, including case. A code missing
        /// from the table, such as 96213, yields the generic fallback text.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720")]
        private static readonly IReadOnlyDictionary<int, string> _errors = new Dictionary<int, string> {
            { 96201, "DatasourceSchemaResolver is not provided."},
            { 96202, "DatasourceCharacterResolver is not provided."},
            { 96203, "Datasource definition is missing."},
            { 96204, "One or more empty table names found."},
            { 96205, "One or more empty column names found in table '{table}'."},
            { 96206, "DbDataType is missing on column '{column}' of table '{table}'."},
            { 96207, "Failed to resolve datasource schema."},
            { 96208, "Failed to infer logical data type from database data type '{dbdatatype}'." },
            { 96209, "One ore more empty relation names found."},
            { 96210, "Failed to find referencing column of relation '{relation}'."},
            { 96211, "Failed to find referenced column of relation '{relation}'."},
            { 96212, "Failed to resolve datasource character."}
        };

        #endregion

        /// <summary>
        /// Gets the error code of the exception.
        /// </summary>
        public int ErrorCode { get; }


        /// <summary>
        /// No pairs are substituted here, so a template with placeholders keeps them literally; for
        /// example, 96205 would still read "{table}".
        /// </summary>
        internal AutoModelBuilderException(int errorCode, Exception innerException)
            : base(FormatMessage(errorCode, null), innerException)
        {
            this.ErrorCode = errorCode;
        }

        internal AutoModelBuilderException(int errorCode, Exception innerException, string name1, string value1)
            : base(FormatMessage(errorCode, new Dictionary<string, string> { { name1, value1 } }), innerException)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// The cast selects the dictionary overload, because a bare null would match both it and
        /// the (int, Exception) constructor.
        /// </summary>
        internal AutoModelBuilderException(int errorCode)
            : this(errorCode, (IReadOnlyDictionary<string, string>)null)
        {
        }

        internal AutoModelBuilderException(int errorCode, string name1, string value1)
            : this(errorCode, new Dictionary<string, string> { { name1, value1 } })
        {
        }

        /// <summary>
        /// If name1 equals name2, the dictionary initializer throws ArgumentException before the
        /// exception is built.
        /// </summary>
        internal AutoModelBuilderException(int errorCode, string name1, string value1, string name2, string value2)
            : this(errorCode, new Dictionary<string, string> { { name1, value1 }, { name2, value2 } })
        {
        }

        internal AutoModelBuilderException(int errorCode, IReadOnlyDictionary<string, string> paramValues)
            : base(FormatMessage(errorCode, paramValues))
        {
            this.ErrorCode = errorCode;
            // "_errCode" is added first, so a parameter with that same key is skipped by the
            // Contains check below instead of making Data.Add throw on a duplicate key.
            this.Data.Add("_errCode", errorCode.ToString());
            if (paramValues != null)
            {
                foreach (var kv in paramValues)
                {
                    if (!this.Data.Contains(kv.Key))
                    {
                        this.Data.Add(kv.Key, kv.Value);
                    }
                }
            }
        }

        /// <summary>
        /// This is static because it runs inside the base constructor call, before any instance
        /// state exists. Example: 96206 with column="Id" and table="Orders" gives "DbDataType is
        /// missing on column 'Id' of table 'Orders'."
        /// </summary>
        private static string FormatMessage(int errorCode, IReadOnlyDictionary<string, string> paramValues)
        {
            if (_errors.TryGetValue(errorCode, out var errMsg))
            {
                if (paramValues != null)
                {
                    foreach (var kv in paramValues)
                    {
                        // Replace swaps every occurrence of the placeholder. A null value removes
                        // it, and a key with no matching placeholder changes nothing.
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
                return "(No error messages)";
            }
        }
    }
}
