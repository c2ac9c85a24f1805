/*
 * Sends commands to another app's app service and turns its replies into results. Each public
 * method first gets the connection from GetConnection, builds a ValueSet with a "Command" key and,
 * where needed, a JSON "Body", then reads "Status" and "Result" from the reply. GetConnection
 * reuses the connection unless it is null or its last open failed; otherwise it tries a fixed
 * series of package family names in order. The connection and its flag are static, so every
 * instance shares them, and HandleServiceClosed clears the connection so the next call opens a new
 * one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Base.ApiComunication;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;
using Alvono.Base.PosTicket.Base;
using Lantetec.Domain.Interfaces;
using Newtonsoft.Json;
using QuabeZo.Shared.Models;

namespace Alvono.Forms.UWP
{
    public class UWPJournalManager : IJournalManager
    {
        /// <summary>
        /// Shared by all instances because it is static; GetConnection replaces it and
        /// HandleServiceClosed sets it to null.
        /// </summary>
        static AppServiceConnection _posWebServiceConnection;
        /// <summary>
        /// True only when the last OpenAsync in GetConnection succeeded; the transaction query
        /// clears it to force a reopen.
        /// </summary>
        static bool _posWebServiceConnectionOpened;

        /// <summary>
        /// Returns null when the send fails; otherwise the reply's "Result" text is deserialized
        /// from JSON, with no retry on failure.
        /// </summary>
        public async Task<PosAuthInfo> GetAuthInfoAsync()
        {
            _posWebServiceConnection = await GetConnection();
            PosAuthInfo _posAuthInfo = null;
            var message = new ValueSet();
            message.Add("Command", "Auth");
            var response = await _posWebServiceConnection.SendMessageAsync(message);
            if (response.Status == AppServiceResponseStatus.Success)
            {
                _posAuthInfo = JsonConvert.DeserializeObject<PosAuthInfo>(response.Message["Result"] as string);
            }
            return _posAuthInfo;
        }

        /// <summary>
        /// True only when the send succeeds and the reply's "Status" equals the string "OK"; any
        /// other value, including a non-string, gives false.
        /// </summary>
        public async Task<bool> ReprintTransactionAsync(PosTicket posticket)
        {
            _posWebServiceConnection = await GetConnection();
            var message = new ValueSet();
            message.Add("Command", "Reprint");
            message.Add("Body", JsonConvert.SerializeObject(posticket));
            bool result = false;
            var response = await _posWebServiceConnection.SendMessageAsync(message);
            if (response.Status == AppServiceResponseStatus.Success)
            {
                result = object.Equals("OK", response.Message["Status"]);
            }
            return result;
        }

        /// <summary>
        /// Same exchange as the reprint call, differing only in the "Refund" command.
        /// </summary>
        public async Task<bool> RefundTransactionAsync(PosTicket posticket)
        {
            _posWebServiceConnection = await GetConnection();
            var message = new ValueSet();
            message.Add("Command", "Refund");
            message.Add("Body", JsonConvert.SerializeObject(posticket));
            bool result = false;
            var response = await _posWebServiceConnection.SendMessageAsync(message);
            if (response.Status == AppServiceResponseStatus.Success)
            {
                result = object.Equals("OK", response.Message["Status"]);
            }
            return result;
        }

        public async Task<IEnumerable<MobileTransactionJournalDto>> GetCurrentPosTransactionAsync2(DateTime dateTime)
        {
            // Starts as an empty list, so a failed or non-OK reply returns an empty sequence
            // rather than null.
            IEnumerable<MobileTransactionJournalDto> journalTran = new List<MobileTransactionJournalDto>();
            _posWebServiceConnection = await GetConnection();

            var message = new ValueSet();
            message.Add("Command", "LocalTransactions");
            message.Add("Body", JsonConvert.SerializeObject(dateTime));
            var response = await _posWebServiceConnection.SendMessageAsync(message);
            // Clearing the flag makes GetConnection dispose and reopen even though the field is
            // not null; this retries once only.
            if (response.Status != AppServiceResponseStatus.Success)
            {
                // once more on a connection opened again
                _posWebServiceConnectionOpened = false;
                _posWebServiceConnection = await GetConnection();
                response = await _posWebServiceConnection.SendMessageAsync(message);
            }
            if (response.Status == AppServiceResponseStatus.Success)
            {
                if (object.Equals("OK", response.Message["Status"]))
                {
                    // ToString is used here instead of a string cast, unlike the auth call.
                    journalTran = JsonConvert.DeserializeObject<IEnumerable<MobileTransactionJournalDto>>(response.Message["Result"].ToString());
                }
            }

            return journalTran;
        }

        private async Task<AppServiceConnection> GetConnection()
        {
            // Example: if the first name fails and the second opens, the flag becomes true and
            // later calls return this same object without reopening.
            if (_posWebServiceConnection == null || !_posWebServiceConnectionOpened)
            {
                // Disposes the old connection, including one whose open failed, before it is
                // replaced.
                _posWebServiceConnection?.Dispose();
                _posWebServiceConnection = new AppServiceConnection();
                _posWebServiceConnection.AppServiceName = "com.alvono.journalservice";
                // The handler is attached before opening, so a close at any later point clears the
                // shared field.
                _posWebServiceConnection.ServiceClosed += HandleServiceClosed;
                _posWebServiceConnection.PackageFamilyName = "4933ae70-03c9-49cf-869b-398f74ea5b73_azd45m7fe6rr6";
                // The same connection object is reused for each attempt; only PackageFamilyName
                // changes between them.
                var status = await _posWebServiceConnection.OpenAsync();
                if (status != AppServiceConnectionStatus.Success)
                {
                    _posWebServiceConnection.PackageFamilyName = "AlvonoPOS.dev_8m94gjk8q2hvt";
                    status = await _posWebServiceConnection.OpenAsync();
                    if (status != AppServiceConnectionStatus.Success)
                    {
                        _posWebServiceConnection.PackageFamilyName = "TicketingPOS.dev_8m94gjk8q2hvt";
                        status = await _posWebServiceConnection.OpenAsync();
                        if (status != AppServiceConnectionStatus.Success)
                        {
                            _posWebServiceConnection.PackageFamilyName = "AlvonoPOS_8m94gjk8q2hvt";
                            status = await _posWebServiceConnection.OpenAsync();
                            if (status != AppServiceConnectionStatus.Success)
                            {
                                _posWebServiceConnection.PackageFamilyName = "TicketingPOS_8m94gjk8q2hvt";
                                status = await _posWebServiceConnection.OpenAsync();
                            }
                        }
                    }
                }
                // If all five attempts fail, the flag stays false and the unopened connection is
                // still returned, so the next call starts the sequence again.
                _posWebServiceConnectionOpened = status == AppServiceConnectionStatus.Success;
            }

            return _posWebServiceConnection;
        }

        /// <summary>
        /// Nulling the field is enough to trigger a reopen, because GetConnection checks for null
        /// regardless of the flag.
        /// </summary>
        private void HandleServiceClosed(AppServiceConnection sender,
            AppServiceClosedEventArgs args)
        {
            _posWebServiceConnection = null;
        }
    }
}
