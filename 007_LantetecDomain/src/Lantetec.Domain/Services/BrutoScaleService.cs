/*
 * Reads a weight from a USB scale: it sends "S", waits 100 ms, reads the reply and parses its
 * first number, which is negated if the reply contains a minus anywhere.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Alvono.Base.Extensions;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class BrutoScaleService: IScaleService
    {
       

        public async Task<decimal?> GetWeight(IUsbDevice usbDevice)
        {

            if (usbDevice == null) return null;
            usbDevice.Write("S\r\n");
            await Task.Delay(100);
            var weightString = usbDevice.Read();
            return ParseWeight(weightString);
        }

        private decimal? ParseWeight(string text)
        {
            // Replies shorter than 10 characters give null instead of a weight.
            if (text.Length < 10) return null;

            // The second alternative also accepts a number with no leading digit, so ".5" becomes
            // 0.5.
            decimal? weight = Regex.Match(text, @"(\d+(\.\d+)?)|(\.\d+)").Value.ToDecimal();
            if (weight != null && text.Contains("-")) weight = -(weight);

            return weight;
        }
    }
}
