/*
 * Request and model shapes for push datasets. AddPushDatasetRequestModel.IsValid checks the name,
 * columns, length limits, token pattern, column rules and document name in that order, returning
 * false at the first failure, and the update request inherits these checks unchanged.
 * ClearDataParam.IsValid accepts three comparison options and throws for any other.
 * PushDatasetModel.Clone copies the column list through each column's own Clone.
 */
using Grapecity.Enterprise.Server.Dataset.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class AddPushDatasetRequestModel
    {
        /// <summary>
        /// Only ASCII letters and digits are allowed, and because * allows zero characters an empty
        /// token matches.
        /// </summary>
        private static readonly Regex _regexPushDataToken =
            new Regex("^[0-9a-zA-Z]*$", RegexOptions.Compiled);
        /// <summary>
        /// A name starts with an ASCII letter, an underscore or a CJK ideograph from U+4E00 to
        /// U+9FA5, then continues with those or digits. For example "_a1" passes and "1a" fails.
        /// </summary>
        private static readonly Regex _regexFieldName =
            new Regex("^[a-zA-Z_\u4e00-\u9fa5][0-9A-Za-z_\u4e00-\u9fa5]*$", RegexOptions.Compiled);

        public string Name { get; set; }

        public string Description { get; set; }

        public string Comment { get; set; }

        public List<Column> Columns { get; set; }

        public string PushDataToken { get; set; }

        public List<string> tagIds { get; set; }

        public bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return false;
            }
            // Columns must not be null here, since Count is read directly.
            if (Columns.Count == 0)
            {
                return false;
            }
            // && binds tighter than ||, so this fails when Description has more than 200
            // characters or the token more than 20; a 21-character token returns false.
            if (!string.IsNullOrEmpty(Description) && Description.Length > 200 || !string.IsNullOrEmpty(PushDataToken) && PushDataToken.Length > 20)
            {
                return false;
            }
            // PushDataToken must not be null at this point, because Regex.IsMatch throws
            // ArgumentNullException on null input.
            if (!_regexPushDataToken.IsMatch(PushDataToken))
            {
                return false;
            }
            // Each column needs a name matching the field pattern, a non-blank type and database
            // column name, and a description of at most 200 characters when one is given.
            if (Columns.Any(x => string.IsNullOrWhiteSpace(x.Name) || !_regexFieldName.IsMatch(x.Name) || string.IsNullOrWhiteSpace(x.Type) || string.IsNullOrWhiteSpace(x.DbColumnName) || !string.IsNullOrEmpty(x.FieldDescription) && x.FieldDescription.Length > 200))
            {
                return false;
            }
            // The shared document-name rule runs last, after all the local checks pass.
            if (!Utils.Utils.IsValidDocumentName(Name))
            {
                return false;
            }
            return true;
        }
    }

    public class ClearDataParam
    {
        public string ColumnName { get; set; }
        public object Value { get; set; }
        public string Option { get; set; }

        /// <summary>
        /// Returns true for "&gt;", "&lt;" or "="; any other option, null included, throws
        /// InvalidOperationException, so the method never returns false.
        /// </summary>
        public bool IsValid()
        {
            switch (Option)
            {
                case ">":
                case "<":
                case "=":
                    return true;
                default:
                    throw new InvalidOperationException($"The option {Option} is invalid.");
            }
        }
    }

    public class PushDatasetModel : ICloneable
    {
        public List<Column> Columns { get; set; }

        public string PushDataToken { get; set; }

        public string DatasetId { get; set; }

        /// <summary>
        /// The list and its columns are new objects, built through each Column's Clone; a null
        /// Columns stays null.
        /// </summary>
        public virtual object Clone()
        {
            return new PushDatasetModel
            {
                Columns = Columns?.Select(c => c.Clone()).Cast<Column>().ToList(),
                PushDataToken = PushDataToken,
                DatasetId = DatasetId
            };
        }
    }

    /// <summary>
    /// IsValid does not look at DatasetId or IsTableStructureChanged.
    /// </summary>
    public class UpdatePushDatasetRequestModel : AddPushDatasetRequestModel
    {
        public string DatasetId { get; set; }

        public bool IsTableStructureChanged { get; set; }
    }
}
