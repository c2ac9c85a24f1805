/*
 * Prints a ticket's fiscalization data as label and value lines. With no print properties, every
 * fiscal property prints with its own key as the label. Otherwise the print properties decide
 * which entries print; their values serve as labels, and each value is looked up in the fiscal
 * properties by the same key. A few signature, key and serial number entries print label and value
 * on separate lines. An "emptyline" key inserts a blank line.
 */
using Alvono.Base.Extensions;
using Alvono.Base.Base.Utils.ReceiptObjects;
using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;
using System;
using System.Collections.Generic;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
    public class FiscalizationPrint : ReceiptObject
    {
        private readonly PosTicketFiscalization _posTicketFiscalization;

        public FiscalizationPrint(PosTicketFiscalization posTicketFiscalization)
            : base()
        {
            _posTicketFiscalization = posTicketFiscalization;
        }

        public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
        {
            List<PrintLineBase> list = new List<PrintLineBase>();
            // A null or empty print property map both fall back to printing all fiscal properties
            // under their raw keys.
            if (_posTicketFiscalization.PrintProperties == null || _posTicketFiscalization.PrintProperties.Count == 0)
            {
                _posTicketFiscalization.FiscalProperties.ForEach(delegate (KeyValuePair<string, string> x)
                {
                    AddPrintLines(x, list);
                });
                return list;
            }
            // Every print property key other than the blank-line marker must also exist in
            // FiscalProperties, because AddPrintLines reads that dictionary by indexer and a
            // missing key throws KeyNotFoundException.
            _posTicketFiscalization.PrintProperties.ForEach(delegate (KeyValuePair<string, string> x)
            {
                // The blank-line key is matched case-insensitively and its value is ignored; it
                // adds an empty two-column line at font size 20 instead of data.
                if (x.Key.ToLower() == "emptyline")
                {
                    list.Add(new PrintLineText
                    {
                        Left = new PrintObject
                        {
                            Text = "",
                            FontType = FontType.Normal,
                            TextAlign = TextAlign.Left,
                            FontSize = 20
                        },
                        Right = new PrintObject
                        {
                            Text = "",
                            FontType = FontType.Normal,
                            TextAlign = TextAlign.Right,
                            FontSize = 20
                        }
                    });
                }
                else
                {
                    AddPrintLines(x, list);
                }
            });
            return list;
        }

        private void AddPrintLines(KeyValuePair<string, string> x, List<PrintLineBase> result)
        {
            // The label comes from the print property value when one exists for the key, else the
            // key itself; e.g. a print property "tseSignatur" mapped to "Signature" labels that
            // value "Signature".
            string label = _posTicketFiscalization.PrintProperties != null && _posTicketFiscalization.PrintProperties.ContainsKey(x.Key)
                ? _posTicketFiscalization.PrintProperties[x.Key]
                : x.Key;
            // These keys match case-sensitively and exactly; their label and value each get their
            // own full-width line instead of sharing one.
            if (x.Key.Equals("TSE-Signatur") || x.Key.Equals("tseSignatur") || x.Key.Equals("TSE-PublicKey") || x.Key.Equals("tsePublicKey") || x.Key.Equals("TSE-SerialNumber") || x.Key.Equals("tseHashalgorithmus") || x.Key.Equals("tseSeriennummer"))
            {
                result.Add(new PrintLineText
                {
                    Fill = true,
                    Left = new PrintObject
                    {
                        Text = label
                    }
                });
                result.Add(new PrintLineText
                {
                    Fill = true,
                    Left = new PrintObject
                    {
                        Text = _posTicketFiscalization.FiscalProperties[x.Key]
                    }
                });
                return;
            }
            // Every other key prints on one line with the label on the left and the value
            // right-aligned.
            result.Add(new PrintLineText
            {
                Fill = true,
                Left = new PrintObject
                {
                    Text = label
                },
                Right = new PrintObject
                {
                    Text = _posTicketFiscalization.FiscalProperties[x.Key],
                    TextAlign = TextAlign.Right
                }
            });
        }
    }
}
