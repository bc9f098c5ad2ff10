using System;
using System.Xml;
using System.Xml.Schema;

namespace GrapeCity.Enterprise.Data.DataSource.Xml.Internal
{
    using System.Collections.Generic;
    using System.IO;

    ///<summary>
    /// This class is responsible for 
    /// inferring the XML schema and generating XSD files.
    /// </summary>
    /// 
    /// <param name="xmlReader"> An XML File Reader for reading the input XMLResource </param>
    /// 
    /// <returns> Schema inferred </returns>
    internal class XsdGenerator
    {
        /// <summary>
        /// Returns one XSD string per inferred target namespace; empty when inference fails.
        /// </summary>
        public static IEnumerable<string> Generate(XmlReader xmlReader)
        {
            var xsdSetList = new List<string>();
            var xsdSet = new XmlSchemaSet();

            // Read and Infer Schema from XmlReader
            var xmlSchemaInference = new XmlSchemaInference();
            // Inference errors are swallowed, so malformed XML yields whatever schemas the set
            // holds, possibly none.
            try
            {
                xsdSet = xmlSchemaInference.InferSchema(xmlReader, xsdSet);
            }
            catch (Exception ex)
            {
                // ignored
            }
            
            foreach (XmlSchema schema in xsdSet.Schemas())
            {
                using (StringWriter sw = new StringWriter())
                {
                    using (var xmlSchemaSetWriter = XmlWriter.Create(sw))
                    {
                        // Written by hand so the text declares UTF-8, since a StringWriter would
                        // otherwise report UTF-16.
                        xmlSchemaSetWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
                        schema.Write(xmlSchemaSetWriter);
                    }
                    xsdSetList.Add(sw.ToString());
                }
            }
            return xsdSetList;
        }
}
}
