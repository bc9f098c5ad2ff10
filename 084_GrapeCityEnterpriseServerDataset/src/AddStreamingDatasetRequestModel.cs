/*
 * Carries the fields of a request to create a streaming dataset and checks them in IsValid.
 * IsValid returns false at the first rule broken: a blank name, no columns, a description over 200
 * characters or a push token over 20, a token with characters other than ASCII letters and digits,
 * a column with a bad name, a blank type or database name, or a long description, and finally a
 * name that IsValidDocumentName rejects.
 */
namespace Grapecity.Enterprise.Server.Dataset
{
   using System;
   using System.Collections.Generic;
   using System.Text.RegularExpressions;
   using Utils;
   public class AddStreamingDatasetRequestModel
   {
      public string Name { get; set; }
      public string Description { get; set; }
      public string Comment { get; set; }
      public List<Column> Columns { get; set; }
      public Int64 ResidenceTime { get; set; }
      public string ResidenceTimeUnit { get; set; }
      public string PushDataToken { get; set; }
      public List<string> tagIds { get; set; }

      /// <summary>
      /// The star quantifier lets an empty token match, so an empty token passes while any
      /// non-alphanumeric character fails.
      /// </summary>
      private static Regex _regexPushDataToken = new Regex("^[0-9a-zA-Z]*$", RegexOptions.Compiled);
      /// <summary>
      /// A field name starts with a letter, an underscore or a character in the CJK range shown,
      /// and may then add digits; for example "_a1" passes and "1a" fails.
      /// </summary>
      private static Regex _regexFieldName = new Regex("^[a-zA-Z_一-龥][0-9A-Za-z_一-龥]*$", RegexOptions.Compiled);

      public bool IsValid()
      {
         if (string.IsNullOrWhiteSpace(this.Name))
            return false;

         if (this.Columns.Count == 0)
            return false;

         if ((!string.IsNullOrEmpty(this.Description) && this.Description.Length > 200) ||
             (!string.IsNullOrEmpty(this.PushDataToken) && this.PushDataToken.Length > 20))
            return false;

         if (!_regexPushDataToken.IsMatch(this.PushDataToken))
            return false;

         foreach (var column in this.Columns)
         {
            if (string.IsNullOrWhiteSpace(column.Name) ||
                !_regexFieldName.IsMatch(column.Name) ||
                string.IsNullOrWhiteSpace(column.Type) ||
                 string.IsNullOrWhiteSpace(column.DbColumnName) ||
                !string.IsNullOrEmpty(column.FieldDescription) &&
                 column.FieldDescription.Length > 200)
               return false;
         }
#region 2021.07.13
         // Runs last, so the document-name rule from Utils is applied only after every column has
         // passed.
         if ((!Name.IsValidDocumentName()))
         {
            return false;
         }
#endregion
         return true;
      }
   }
}
