using System;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Salesforce;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// The Salesforce provider against a loopback listener standing in for the cloud (login and
    /// query through SOAP, object descriptions through REST); its login address comes from the
    /// connection string.
    /// </summary>
    public class SalesforceProviderTests : IDisposable
    {
        private const string Soap = "/services/Soap/u/39.0";
        private readonly LoopbackServer _server = new LoopbackServer();

        public void Dispose() => _server.Dispose();

        private static string Envelope(string body) =>
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?><soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
            "xmlns=\"urn:partner.soap.sforce.com\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:sf=\"urn:sobject.partner.soap.sforce.com\">" +
            "<soapenv:Body>" + body + "</soapenv:Body></soapenv:Envelope>";

        [Fact]
        public void SqlIsSentAsSoqlAfterLogin()
        {
            _server.Add(Soap, "text/xml", Envelope(
                $"<loginResponse><result><serverUrl>{_server.BaseUrl}services/Soap/u/39.0/00D01</serverUrl><sessionId>SESSION1</sessionId></result></loginResponse>"));
            _server.Add("/services/data/v39.0/sobjects", "application/json", "{\"sobjects\":[{\"name\":\"Account\",\"queryable\":true}]}");
            _server.Add("/services/data/v39.0/sobjects/Account/describe", "application/json",
                "{\"name\":\"Account\",\"fields\":[{\"name\":\"Id\",\"type\":\"id\",\"length\":18},{\"name\":\"Name\",\"type\":\"string\",\"length\":255}," +
                "{\"name\":\"NumberOfEmployees\",\"type\":\"int\",\"length\":0}],\"childRelationships\":[]}");
            _server.Add(Soap + "/00D01", "text/xml", Envelope(
                "<queryResponse><result xsi:type=\"QueryResult\"><done>true</done><queryLocator xsi:nil=\"true\"/>" +
                "<records xsi:type=\"sf:sObject\"><sf:type>Account</sf:type><sf:Name>Acme</sf:Name><sf:NumberOfEmployees>120</sf:NumberOfEmployees></records>" +
                "<records xsi:type=\"sf:sObject\"><sf:type>Account</sf:type><sf:Name>Globex</sf:Name><sf:NumberOfEmployees>45</sf:NumberOfEmployees></records>" +
                "<size>2</size></result></queryResponse>"));

            var (_, rows) = FileProviderTests.Query(
                new GcSalesforceConnection($"User=ann@example.com;Password=pw;Security Token=TOKEN;Login URL={_server.BaseUrl}"),
                "SELECT Name, NumberOfEmployees FROM Account WHERE NumberOfEmployees > 40");

            Assert.Equal(new[] { "Acme", "Globex" }, rows.Select(r => (string)r[0]));
            var requests = _server.Requests.ToList();
            var bodies = _server.Bodies.ToList();
            var login = bodies[requests.IndexOf(Soap)];
            Assert.Contains("<urn:password>pwTOKEN</urn:password>", login);
            var query = bodies[requests.IndexOf(Soap + "/00D01")];
            Assert.Contains("<urn:sessionId>SESSION1</urn:sessionId>", query);
            Assert.Contains("SELECT Name,NumberOfEmployees FROM Account WHERE (NumberOfEmployees &gt; 40)", query);
        }
    }
}
