using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Xml;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Newtonsoft.Json.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Salesforce.Internal
{
    /// <summary>
    /// Calls to Salesforce: login and SOQL queries through the partner SOAP API, object lists and
    /// descriptions through the REST API of the same version.
    /// </summary>
    static class SalesforceSoapVisitor
    {
        /// <summary>
        /// Where logins go unless the connection string names another login address.
        /// </summary>
        internal const string DefaultLoginUrl = "https://login.salesforce.com";

        private const string SoapPath = "/services/Soap/u/39.0";
        private const string PartnerNamespace = "urn:partner.soap.sforce.com";

        private static readonly HttpClient Client = new HttpClient();

        public static ServerAccessInfo GetServerAccessInfo(string user, string password, string loginUrl)
        {
            var body = "<urn:login><urn:username>" + SecurityElement.Escape(user) + "</urn:username><urn:password>"
                + SecurityElement.Escape(password) + "</urn:password></urn:login>";
            var response = PostSoap((string.IsNullOrEmpty(loginUrl) ? DefaultLoginUrl : loginUrl).TrimEnd('/') + SoapPath, "login", null, body);

            var doc = new XmlDocument();
            doc.LoadXml(response);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("p", PartnerNamespace);
            var result = doc.SelectSingleNode("//p:loginResponse/p:result", ns);
            var sessionId = result?.SelectSingleNode("p:sessionId", ns)?.InnerText;
            var serverUrl = result?.SelectSingleNode("p:serverUrl", ns)?.InnerText;
            if (string.IsNullOrEmpty(sessionId) || string.IsNullOrEmpty(serverUrl))
            {
                throw new GcException(GcErrorCode.BadQueryResult);
            }
            return new ServerAccessInfo { SessionId = sessionId, ServerUrl = serverUrl };
        }

        /// <summary>
        /// The SOAP response of one SOQL query.
        /// </summary>
        public static string Query(string soql, ServerAccessInfo accessInfo)
        {
            var body = "<urn:query><urn:queryString>" + SecurityElement.Escape(soql) + "</urn:queryString></urn:query>";
            return PostSoap(accessInfo.ServerUrl, "query", accessInfo.SessionId, body);
        }

        /// <summary>
        /// Names of the objects that can be queried.
        /// </summary>
        public static IEnumerable<string> GetAllTableNames(ServerAccessInfo accessInfo)
        {
            var result = GetRest(accessInfo, SalesforceCommandImpl.CommandPrefix + "sobjects");
            return result["sobjects"].Where(o => o.Value<bool?>("queryable") ?? true).Select(o => o.Value<string>("name")).ToList();
        }

        /// <summary>
        /// Fields and child relationships of the named objects.
        /// </summary>
        public static IEnumerable<SalesforceSObject> GetSObjectDefintion(IEnumerable<string> names, ServerAccessInfo accessInfo)
        {
            foreach (var name in names.ToList())
            {
                var describe = GetRest(accessInfo, SalesforceCommandImpl.CommandPrefix + "sobjects/" + Uri.EscapeDataString(name) + "/describe");
                yield return new SalesforceSObject
                {
                    SObjectName = describe.Value<string>("name") ?? name,
                    Columns = describe["fields"].Select(f => new SalesforceColumn
                    {
                        ColumnName = f.Value<string>("name"),
                        DataType = GetClrType(f.Value<string>("type")),
                        AllowNull = f.Value<bool?>("nillable") ?? true,
                        ColumnSize = f.Value<int?>("length") ?? 0,
                        ReferenceTo = f["referenceTo"]?.Values<string>().ToList(),
                        RelationshipName = f.Value<string>("relationshipName")
                    }).ToList(),
                    ChildRelationships = describe["childRelationships"]?.Select(c => new ChildRelationship
                    {
                        ChildSObject = c.Value<string>("childSObject"),
                        Field = c.Value<string>("field"),
                        RelationshipName = c.Value<string>("relationshipName")
                    }).ToList()
                };
            }
        }

        private static Type GetClrType(string fieldType)
        {
            switch (fieldType)
            {
                case "boolean":
                    return typeof(bool);
                case "int":
                    return typeof(int);
                case "double":
                case "currency":
                case "percent":
                    return typeof(double);
                case "date":
                case "datetime":
                    return typeof(DateTime);
                default:
                    return typeof(string);
            }
        }

        private static string PostSoap(string url, string action, string sessionId, string body)
        {
            var header = sessionId == null
                ? string.Empty
                : "<soapenv:Header><urn:SessionHeader><urn:sessionId>" + SecurityElement.Escape(sessionId) + "</urn:sessionId></urn:SessionHeader></soapenv:Header>";
            var envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:urn=\""
                + PartnerNamespace + "\">" + header + "<soapenv:Body>" + body + "</soapenv:Body></soapenv:Envelope>";
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(envelope, Encoding.UTF8, "text/xml")
            };
            request.Headers.Add("SOAPAction", action);
            return Send(request);
        }

        private static JObject GetRest(ServerAccessInfo accessInfo, string path)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, accessInfo.InstanceUrl + path);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessInfo.SessionId);
            return JObject.Parse(Send(request));
        }

        private static string Send(HttpRequestMessage request)
        {
            HttpResponseMessage response;
            try
            {
                response = Client.Send(request);
            }
            catch (HttpRequestException ex)
            {
                throw new GcException(GcErrorCode.LoadSourceFromNetError, ex).AddInfo("URI", request.RequestUri.ToString());
            }
            using (response)
            {
                var content = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    throw new GcException(GcErrorCode.LoadSourceFromNetError).AddInfo("URI", request.RequestUri.ToString()).AddInfo("Response", content);
                }
                return content;
            }
        }
    }
}
