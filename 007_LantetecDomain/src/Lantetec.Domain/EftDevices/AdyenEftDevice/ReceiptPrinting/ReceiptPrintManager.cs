using Adyen.Model.Nexo;
using System;
using System.Collections.Generic;
using System.Text;

namespace Lantetec.Domain.EftDevices.AdyenEftDevice.ReceiptPrinting
{
    class ReceiptPrintManager
    {
        const string MERCHANTTAG = "$MERCHANTRECEIPT$";
        private Action<string, bool> _printAction;
        private Action<string> _logAction;
        private bool _printMerchantReceipt;

        public ReceiptPrintManager(Action<string, bool> printAction, Action<string> logAction, bool printMerchantReceipt)
        {
            _printAction = printAction;
            _logAction = logAction;
            _printMerchantReceipt = printMerchantReceipt;
        }
        public void HandleReceiptPrinting(PinpadTransaction pinpadTransaction, PaymentReceipt[] paymentReceipts)
        {

            foreach (PaymentReceipt pr in paymentReceipts)
            {
                if (pr.DocumentQualifier == DocumentQualifierType.CashierReceipt)
                {
                    if (!_printMerchantReceipt)
                    {
                        _logAction.Invoke("Skipping merchant receipt, not needed with the Adyen pinpads");
                        continue;
                    }
                }

                string printData = CreatePrintData(pr.OutputContent?.OutputText, pr.DocumentQualifier == DocumentQualifierType.CashierReceipt);
                if (pinpadTransaction != null)
                {
                    pinpadTransaction.PrintData.Add(printData);
                }
                else
                {
                    _logAction.Invoke("Warning: HandleReceiptPrinting.pinpadTransaction is null, not storing receitp data of last transaction!");
                }
                _printAction.Invoke(printData, false);
            }
        }
        public void Reprint(PinpadTransaction pinpadTransaction)
        {

            foreach (string printData in pinpadTransaction.PrintData)
            {
                _printAction.Invoke(printData, false);
            }
        }
        private string CreatePrintData(OutputText[] outputTexts, bool isMerchantReceipt)
        {
            if (outputTexts == null)
            {
                _logAction.Invoke("Null output texts received for the receipt");
                return null;
            }
            StringBuilder sbReceipt = new StringBuilder();//it supports dynamic size

            if (isMerchantReceipt)
            {
                sbReceipt.AppendFormat("{0}", MERCHANTTAG);
            }
            foreach (OutputText row in outputTexts)
            {
                ReceiptLineData lineData = new ReceiptLineData(row.Text);
#if DEBUG
                var debugOutput = "Printline Name:" + lineData.Name + ",Value:" + lineData.Value + ",Key:" + lineData.Key;
                _logAction.Invoke("CreatePrintData: " + debugOutput);
#endif
                string data = lineData.Name + " " + lineData.Value;
                if (data.Length <= 40)
                {
                    sbReceipt.AppendFormat("{0}|", data);
                }
                else
                {
                    foreach (string line in SplitByWords(data, 40))
                    {
                        sbReceipt.AppendFormat("{0}|", line);
                    }
                }
            }
            _logAction.Invoke("Printdata:" + sbReceipt.ToString());
            return sbReceipt.ToString();
        }
        public string[] SplitByWordsAndEnter(string text, int maxLineLength)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            string[] lines = text.Split(new[] { '\r', '\n' });
            var allLines = new List<string>();
            foreach (string str in lines)
            {
                var wordLines = SplitByWords(str, maxLineLength);
                if (wordLines != null)
                {
                    allLines.AddRange(wordLines);
                }
            }
            return allLines.ToArray();
        }
        public string[] SplitByWords(string text, int maxLineLength)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            string[] words = text.Split(new[] { ' ' });
            var allLines = new List<string>();
            StringBuilder currentLineSb = new StringBuilder();// for future improvements
            foreach (string word in words)
            {
                if (word.Length == 0)
                {
                    //Skip double whitespaces
                    continue;
                }
                if (word.Length <= maxLineLength)
                {
                    if (currentLineSb.Length == 0)
                    {
                        currentLineSb.Append(word);
                    }
                    else
                    {
                        if (currentLineSb.Length + 1 + word.Length > maxLineLength)
                        {
                            allLines.Add(currentLineSb.ToString());
                            currentLineSb = new StringBuilder(word);
                        }
                        else
                        {
                            currentLineSb.AppendFormat(" {0}", word);
                        }
                    }
                }
                else
                {
                    if (currentLineSb.Length > 0)
                    {
                        allLines.Add(currentLineSb.ToString());
                    }

                    string tmp = word;
                    while(tmp.Length > maxLineLength)
                    {
                        allLines.Add(tmp.Substring(0, maxLineLength));
                        tmp = tmp.Substring(maxLineLength);
                    }
                    currentLineSb = new StringBuilder(tmp);
                }
            }
            if (currentLineSb.Length > 0)
            {
                allLines.Add(currentLineSb.ToString());
            }

            return allLines.ToArray();
        }
    }
}
