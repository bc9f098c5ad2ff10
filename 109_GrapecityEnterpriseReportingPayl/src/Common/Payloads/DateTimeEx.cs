/*
 * Pairs a DateTime with its text form. One constructor formats a given date into text; the other
 * keeps the caller's text and fills the date only if the text parses. ToString always returns the
 * stored text.
 */
namespace Grapecity.Enterprise.ReportingPayloads.Common.Payloads
{
    using System;
    using System.Text.Json.Serialization;

    public class DateTimeEx
    {
        public DateTime DateValue { get; set; }

        public string StrValue { get; set; }

        public DateTimeEx() { }

        public DateTimeEx(DateTime dateValue, string formatter = null)
        {
            this.DateValue = dateValue;
            // A null formatter gives the culture's general format, e.g. "G".
            this.StrValue = DateValue.ToString(formatter);
        }

        public DateTimeEx(string strValue)
        {
            // If parsing fails, DateValue stays default(DateTime) while StrValue still holds the
            // raw text. Taking DateTime drops any offset.
            if (DateTimeOffset.TryParse(strValue, out DateTimeOffset parsedDate))
            {
                this.DateValue = parsedDate.DateTime;
            }
            this.StrValue = strValue;
        }

        public override string ToString()
        {
            return this.StrValue;
        }
    }
}
