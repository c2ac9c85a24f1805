/*
 * Builds and checks numeric discount barcodes made of a prefix, a company id, an identifier and a
 * postfix. The identifier is either supplied or taken from the current UTC tick count at
 * construction, and the two static checks test a barcode's start and end against a given prefix or
 * postfix.
 */
using System;
using System.Text;


namespace DiscountEngine.Core
{
    public class DiscountBarcode
    {
        public long Identifier { get; private set; }

        public int CompanyId { get; private set; }

        public DiscountBarcode(int companyId, long? id = null)
        {
            var millisec = DateTime.UtcNow.Ticks;
            // Without an id, Identifier is DateTime.UtcNow.Ticks, an 18-digit number today, so the
            // 7-digit padding below has no effect on it.
            Identifier = (!id.HasValue) ? millisec : id.Value;
            CompanyId = companyId;
        }


        /// <summary>
        /// Null or empty parts fall back to 100 and 999, and a part longer than 3 characters
        /// throws. The company id is zero-padded to 2 digits and the identifier to 7; e.g. company
        /// 5 and identifier 42 give 100050000042999.
        /// </summary>
        public string GenerateBarcode(string prefix = "100", string postfix = "999")
        {
            var sb = new StringBuilder();

            var pref = string.IsNullOrEmpty(prefix) ? "100" : prefix;

            var post = string.IsNullOrEmpty(postfix) ? "999" : postfix;

            if (pref.Length > 3)
                throw new ArgumentException("Prefix maximum length is 3");

            if (post.Length > 3)
                throw new ArgumentException("Postfix maximum length is 3");

            var identifier = Identifier.ToString("D7");
            var companyid = CompanyId.ToString("D2");

            sb.Append(pref + companyid + identifier + post);

            return sb.ToString();
        }

        public static bool HasBarcodePrefix(string barcode, string prefix)
        {
            if (string.IsNullOrEmpty(barcode))
                throw new ArgumentNullException("barcode");

            if (string.IsNullOrEmpty(prefix))
                throw new ArgumentNullException("prefix");


            return barcode.IndexOf(prefix) == 0;
        }

        public static bool HasBarcodePostfix(string barcode, string postfix)
        {
            if (string.IsNullOrEmpty(barcode))
                throw new ArgumentNullException("barcode");

            if (string.IsNullOrEmpty(postfix))
                throw new ArgumentNullException("postfix");

            // Reversing both strings turns the ends-with test into a starts-at-zero test; empty
            // inputs throw just like null ones.
            var c = barcode.ToCharArray();
            Array.Reverse(c);
            var p = postfix.ToCharArray();
            Array.Reverse(p);
            return new String(c).IndexOf(new String(p)) == 0;
        }
    }
}
