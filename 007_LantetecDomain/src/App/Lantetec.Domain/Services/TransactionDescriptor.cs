/*
 * Converts a transaction between its identifying numbers and a 30-digit ticket barcode. The
 * barcode holds, in order: prefix, two-digit year, day of year, company, location, device, ticket
 * number and a final 0. CreateBarcode builds it from fixed-width zero-padded fields, and
 * IsTicketBarcode and FromTicketBarcode read the same offsets back. The static
 * GetTransactionDescriptor methods instead ask the user for the numbers in a modal form. The
 * company id for these always comes from global state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.SaleModel;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models;
using Lantetec.Domain.ViewModels;

namespace Lantetec.Domain.Services
{
    public class TransactionDescriptor : ITransactionDescriptor
    {
        /// <summary>
        /// Written as the first two digits of every barcode by default and required there by
        /// IsTicketBarcode.
        /// </summary>
        protected const int _barcodePrefix = 91;
        protected const int _locationLength = 4;
        protected const int _posOffset = 13;

        #region ctor
        public TransactionDescriptor()
        {
        }

        public TransactionDescriptor(long locationNumber, long deviceNumber, int ticketNumber, int companyId)
        {
            LocationNumber = locationNumber;
            DeviceNumber = deviceNumber;
            TicketNumber = ticketNumber;
            CompanyId = companyId;

            // Company 3, location 12, device 5, ticket 77 give "3_12_5_77". The parameterless
            // constructor leaves this null.
            TransactionIdentifier = $"{companyId}_{locationNumber}_{deviceNumber}_{ticketNumber}";
        }
        #endregion

        #region properties
        public long LocationNumber { get; private set; }

        public long DeviceNumber { get; private set; }

        public int TicketNumber { get; private set; }

        public int CompanyId { get; private set; }

        public string TransactionIdentifier { get; set; }
        #endregion

        /// <summary>
        /// Returns null for anything IsTicketBarcode rejects. It throws for a zero ticket number
        /// or, through Parse, for non-digit fields.
        /// </summary>
        public virtual ITransactionDescriptor FromTicketBarcode(string barcode)
        {
            if (!IsTicketBarcode(barcode))
            {
                return null;
            }

            // Offsets mirror CreateBarcode: company at 7–8, location at 9–12, device at 13–20,
            // ticket at 21–28. The date at 2–6 is not read here.
            var location = long.Parse(barcode.Substring(9, _locationLength));
            var device = int.Parse(barcode.Substring(13, 8));
            var ticketNumber = int.Parse(barcode.Substring(21, 8));
            var companyId = int.Parse(barcode.Substring(7, 2));

            if (ticketNumber == 0)
            {
                throw new Exception("Invalid ticket number");
            }


            return new TransactionDescriptor(location, device, ticketNumber, companyId);
        }

        /// <summary>
        /// Maps a two-digit year from 5 to 25 to 2005–2025 and counts the day of year from 1
        /// January: "24" and "032" give 1 February 2024. Day 366 in a non-leap year rolls into 1
        /// January of the next year.
        /// </summary>
        private DateTime ParseDate(string barcode)
        {
            var year = int.Parse(barcode.Substring(2, 2));
            var day = int.Parse(barcode.Substring(4, 3));
            var companyId = int.Parse(barcode.Substring(7, 2));

            if (year < 5 || year > 25 || day == 0 || day > 366)
            {
                throw new Exception("Barcode invalid: " + barcode);
            }

            year += 2000;

            var transactionDate = new DateTime(year, 1, 1);
            transactionDate = transactionDate.AddDays(day - 1);

            return transactionDate;
        }

        /// <summary>
        /// Expects the ticket to carry a PosTicketDeviceInfo; the first one supplies the device
        /// number.
        /// </summary>
        public string CreateBarcode(PosTicket posTicket)
        {
            var deviceInfo = posTicket.GetObjectsOfType<PosTicketDeviceInfo>().FirstOrDefault();
            return CreateBarcode(posTicket.CompanyId, posTicket.LocationNumber, deviceInfo.DeviceNumber, posTicket.TransactionDate, posTicket.TicketNumber);
        }

        /// <summary>
        /// Create a transaction barcode from the supplied attributes
        /// </summary>
        public string CreateBarcode(int companyId, long locationNumber, long deviceNumber, DateTime transactionDate, int ticketNumber, int prefix = _barcodePrefix)
        {
            // A prefix of 10 or more fills both leading digits, keeping the barcode at 30
            // characters.
            if (prefix < 10)
            {
                throw new Exception("Invalid barcode prefix in CreateBarcode");
            }

            // Prefix 91, 1 February 2024 (day 32), company 3, location 12, device 5, ticket 77
            // give "912403203001200000005000000770". The year 2024 is cut to "24" by GetField.
            var barcode =
                prefix.ToString("00") +
                GetField(transactionDate.Year, 2) +
                GetField(transactionDate.DayOfYear, 3) +
                GetField(companyId, 2) +
                GetField(locationNumber, 4) +
                GetField(deviceNumber, 8) +
                GetField(ticketNumber, 8) +
                "0";

            return barcode;
        }

        /// <summary>
        /// Zero-pads to the given width and keeps only the rightmost digits when the value is
        /// longer: 2024 at width 2 gives "24", and 123456 at width 4 gives "3456".
        /// </summary>
        private string GetField(long value, int length)
        {
            var result = value.ToString("".PadLeft(length, '0'));
            if (result.Length > length)
            {
                result = result.Substring(result.Length - length, length);
            }

            return result;
        }

        /// <summary>
        /// Checks only the length and the "91" prefix; the other characters are not checked to be
        /// digits.
        /// </summary>
        public bool IsTicketBarcode(string barcode)
        {
            var result = false;
            if (barcode != null && barcode.Length == 30)
            {
                result = barcode.Substring(0, 2) == _barcodePrefix.ToString();
            }

            return result;
        }

        public static async Task<TransactionDescriptor> GetTransactionDescriptor(Sale sale, INavigationService navigationService, IGlobalState globalState, ILocalizer localizer, IDialogService dialogService)
        {
            // Outside restaurant mode, a non-empty cart blocks the form; a message is shown and
            // null is returned.
            if (!globalState.RestaurantMode && sale.SaleLines.Count > 0)
            {
                await dialogService.Message(localizer.Translate("NotPossibleCartIsNotEmpty"), "", "");
                return null;
            }

            return await GetTransactionDescriptor(navigationService, localizer, globalState);
        }

        public static async Task<TransactionDescriptor> GetTransactionDescriptor(INavigationService navigationService, ILocalizer localizer, IGlobalState globalState, bool isOffline = false, int locationId = 0, long deviceNumber = 0)
        {
            // Online, the form asks for location, device and ticket. Offline, it asks only for the
            // ticket, and location and device come from the parameters.
            var viewModel = new ItemFormFieldsDialogViewModel(localizer) { DialogTitle = localizer.Translate(isOffline ? "OfflineRefund" : "TransactionDetails") };
            if (!isOffline)
            {
                viewModel.Items.Add(new InputItemFormField(localizer, Alvono.Base.Base.Enums.FormFieldType.TextBox, localizer.Translate("LocationId"), 1, false, false));

                viewModel.Items.Add(new InputItemFormField(localizer, Alvono.Base.Base.Enums.FormFieldType.TextBox, localizer.Translate("DeviceNumber"), 2, false, false));
            }

            viewModel.Items.Add(new InputItemFormField(localizer, Alvono.Base.Base.Enums.FormFieldType.TextBox, localizer.Translate("TicketNumber"), 3, false, false));

            var result = await navigationService.ShowModalPage(viewModel);
            if (!result.DialogResultSuccess)
            {
                return null;
            }

            // Field positions differ by mode: offline, the ticket number is Items[0]. Parse throws
            // on non-numeric input.
            var location = isOffline ? locationId : int.Parse(result.Items[0].Value);
            var device = isOffline ? deviceNumber : long.Parse(result.Items[1].Value);
            var ticketNumber = int.Parse(isOffline ? result.Items[0].Value : result.Items[2].Value);

            return new TransactionDescriptor(location, device, ticketNumber, globalState.CompanyId);
        }
    }
}
