/*
 * Prints a ticket's fiscal data as two side-by-side columns: bold keys on the left and
 * right-aligned values on the right. Without PrintProperties, the raw FiscalProperties keys are
 * used as labels. With PrintProperties, each entry supplies the label for the FiscalProperties
 * value under the same key. An "emptyline" key adds a spacer row, and a value too long for one row
 * is moved under its label in split pieces.
 */
using System.Collections.Generic;
using System.Linq;

using Alvono.Base.Extensions;

using Alvono.Base.PosTicket;
using Alvono.Base.PrintObjects;

namespace Alvono.Base.Base.Utils.ReceiptObjects.StandardReceipt
{
  public class FiscalizationPrint : ReceiptObject
  {
    private readonly PosTicketFiscalization _posTicketFiscalization;

    public FiscalizationPrint(PosTicketFiscalization posTicketFiscalization)
    {
      this._posTicketFiscalization = posTicketFiscalization;
    }

    public override List<PrintLineBase> GetPrintLines(ReceiptInfo receiptInfo)
    {
      if (_posTicketFiscalization.PrintProperties == null || _posTicketFiscalization.PrintProperties.Count == 0)
      {
        var keys = new List<PrintColumn>();
        var vals = new List<PrintColumn>();
        // The key column's percent width comes from the longest key plus one space, using integer
        // division. Example: longest key 9 characters, 40-character paper gives (9+1)*100/40 = 25,
        // so values get 75. A print width of zero gives the keys no width.
        int keyWidth = receiptInfo.PrintWidthInChars > 0
          ? (_posTicketFiscalization.FiscalProperties.Max(p => p.Key.Length) + 1) * 100 / receiptInfo.PrintWidthInChars
          : 0;
        int valueWidth = 100 - keyWidth;
        _posTicketFiscalization.FiscalProperties.ForEach(x =>
        {
          keys.Add(new PrintColumn()
              {Text = x.Key, Width = keyWidth, FontType = FontType.Bold, TextAlign = TextAlign.Left});
          vals.Add(new PrintColumn()
          {
            Text = _posTicketFiscalization.FiscalProperties[x.Key], Width = valueWidth,
            FontType = FontType.Normal, TextAlign = TextAlign.Right
          });
        });
        var columns = new List<List<PrintColumn>>()
        {
          keys,
          vals
        };

        return new List<PrintLineBase>()
        {
          new PrintLineColumns()
          {
            Columns = columns
          }
        };
      }
      else
      {
        var keys = new List<PrintColumn>();
        var vals = new List<PrintColumn>();
        // Here the key width comes from the longest label (the PrintProperties value), as an exact
        // decimal percentage: a 12-character label on 48-character paper gives 25.
        int w = (int) _posTicketFiscalization.PrintProperties.Max(p => p.Value.Length);;
        decimal keyWidth = receiptInfo.PrintWidthInChars > 0
          ? ((decimal) w /receiptInfo.PrintWidthInChars) * 100
          : 0;

        decimal valueWidth = 100 - keyWidth;

        _posTicketFiscalization.PrintProperties.ForEach(x =>
        {
          // The key is compared in lower case, so "EmptyLine" and "EMPTYLINE" both produce a blank
          // row in each column.
          if (x.Key.ToLower() == "emptyline")
          {
            keys.Add(new PrintColumn()
                {Text = "", Width = keyWidth, FontType = FontType.Normal, TextAlign = TextAlign.Left, FontSize = 20});
            vals.Add(new PrintColumn()
            {
              Text = "", Width = valueWidth, FontType = FontType.Normal, TextAlign = TextAlign.Right, FontSize = 20
            });
          }
          else if (_posTicketFiscalization.FiscalProperties[x.Key].Length + x.Key.Length >= receiptInfo.PrintWidthInChars)
          {
            keys.Add(new PrintColumn()
                {Text = x.Value, Width = keyWidth, FontType = FontType.Bold, TextAlign = TextAlign.Left, FontSize = 20});
            vals.Add(new PrintColumn()
            {
              Text = " ", Width = valueWidth, FontType = FontType.Normal, TextAlign = TextAlign.Right, FontSize = 20
            });
            foreach (var item in _posTicketFiscalization.FiscalProperties[x.Key].Split(receiptInfo.PrintWidthInChars-1))
            {
              keys.Add(new PrintColumn()
              {
                Text = item, Width = keyWidth, FontType = FontType.Bold, TextAlign = TextAlign.Left, FontSize = 20
              });
              vals.Add(new PrintColumn()
              {
                Text = " ", Width = valueWidth, FontType = FontType.Normal, TextAlign = TextAlign.Right, FontSize = 20
              });
            }
          }
          else
          {
            keys.Add(new PrintColumn()
                {Text = x.Value, Width = keyWidth, FontType = FontType.Bold, TextAlign = TextAlign.Left, FontSize = 20});
            vals.Add(new PrintColumn()
            {
              Text = _posTicketFiscalization.FiscalProperties[x.Key], Width = valueWidth,
              FontType = FontType.Normal, TextAlign = TextAlign.Right, FontSize = 20
            });
          }
        });
        var columns = new List<List<PrintColumn>>()
        {
          keys,
          vals
        };

        return new List<PrintLineBase>()
        {
          new PrintLineColumns()
          {
            Columns = columns
          }
        };
      }
    }
  }
}
