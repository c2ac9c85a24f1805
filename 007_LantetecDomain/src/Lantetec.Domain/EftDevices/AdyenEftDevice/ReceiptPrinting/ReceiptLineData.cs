/*
 * Parses one receipt line written as query-style key=value pairs separated by & or ?, URL-decoding
 * the name, value and key fields. For example, "name=Total&value=EUR%2010.00" gives Name "Total"
 * and Value "EUR 10.00". Fields absent from the line stay null, and a later pair with the same tag
 * overwrites an earlier one.
 */
using System;
using System.Text.RegularExpressions;

namespace Lantetec.Domain.EftDevices.AdyenEftDevice.ReceiptPrinting
{
    class ReceiptLineData
    {
        public ReceiptLineData(string line)
        {
            Regex rgx = new Regex("[^&?]*?=[^&?]*", RegexOptions.IgnoreCase);

            MatchCollection results = rgx.Matches(line);
            for (int counter = 0; counter < results.Count; counter++)
            {
                if (results[counter].Value.Contains("name="))
                    Name = System.Net.WebUtility.UrlDecode(results[counter].Value.Replace("name=", ""));
                else if (results[counter].Value.Contains("value="))
                    Value = System.Net.WebUtility.UrlDecode(results[counter].Value.Replace("value=", ""));
                else if (results[counter].Value.Contains("key="))
                    Key = System.Net.WebUtility.UrlDecode(results[counter].Value.Replace("key=", ""));
            }
        }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Key { get; set; }
    }
}
