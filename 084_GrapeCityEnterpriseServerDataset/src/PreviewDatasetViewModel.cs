/*
 * Request to preview a dataset with parameter values. CorrectViewModel must run before the custom
 * SQL text is used, because it decodes each encoded SqlCommand in place and rejects any command
 * that lacks the expected markers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class PreviewDatasetViewModel
    {
        public DatasetViewModel DataSetDoc { get; set; }

        public List<DatasetParameterValue> Parameters { get; set; }

        public void CorrectViewModel()
        {
            // A null dataset or null table list returns with no change, and tables with empty SQL
            // are skipped.
            if (DataSetDoc == null || DataSetDoc.CustomSqlTables == null) return;

            DataSetDoc.CustomSqlTables.ForEach(t => 
            { 
                if(!string.IsNullOrEmpty(t.SqlCommand))
                {
                    // The markers sit at positions 0 and 2 and both are dropped before decoding:
                    // for "zXSabc", Substring(1) gives "XSabc" and Remove(1,1) gives "Xabc". The
                    // rest is Base64-decoded, read as UTF-8, then URL-decoded.
                    if (t.SqlCommand[0] == 'z' && t.SqlCommand[2] == 'S')
                    {
                        t.SqlCommand = System.Web.HttpUtility.UrlDecode(Encoding.UTF8.GetString(Convert.FromBase64String(t.SqlCommand.Substring(1).Remove(1, 1))));
                    } 
                    else 
                    {
                        // One bad command ends the whole pass, and tables already handled stay
                        // decoded. Running the method a second time throws unless the decoded text
                        // happens to fit the markers.
                        throw new Exception("invalid custom sql: " + t.SqlCommand);
                    }
                }
            });
        }
    }
}
