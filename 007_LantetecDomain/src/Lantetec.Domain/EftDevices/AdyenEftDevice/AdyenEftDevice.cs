/*
 * Drives a card terminal as a POS EFT device through the Adyen local Terminal API. OpenDevice
 * parses a semicolon-separated parameter string and builds the client, the local API wrapper, the
 * encryption credentials and the display and receipt helpers, so it must succeed before any
 * transaction. StartTransaction hands sales, refunds and reprints to background tasks and returns
 * at once; outcomes come back through MessageEvent, PrintEvent and the log. _currentTransaction is
 * set while a payment runs and is read by abort and the in-progress check. When a payment ends it
 * moves into _lastTransaction and, if receipts were stored, into _lastTransactionWithReceipt for
 * reprinting.
 */
using Adyen;
using Adyen.Model.ApplicationInformation;
using Adyen.Model.Nexo;
using Adyen.Security;
using Adyen.Service;
using Serilog;
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Lantetec.Domain.EftDevices.AdyenEftDevice.Notifications;
using Lantetec.Domain.EftDevices.AdyenEftDevice.ReceiptPrinting;
using Lantetec.Domain.Utils;
using Environment = System.Environment;
using SaleToPOIRequest = Adyen.Model.Nexo.Message.SaleToPOIRequest;

namespace Lantetec.Domain.EftDevices.AdyenEftDevice
{
    public class AdyenEftDevice : EftDeviceBase
    {
#region privates
        /// <summary>
        /// Filled from item 2 of the OpenDevice parameters; stays 8080 when that item is not an
        /// integer.
        /// </summary>
        private int _callBackEndpointPort = 8080;
        private string _terminalIP = string.Empty;
        private string _localIP = string.Empty;
        private string _logicalPOSID = string.Empty;
        /// <summary>
        /// Guards both the subscription in OpenDevice and the removal in CloseDevice, so the client
        /// log handler is added and removed as a pair.
        /// </summary>
        private bool _enableAdyenClientLogging = true;
        private Client _client;
        private PosPaymentLocalApi _posPaymentLocalApi;
        private EncryptionCredentialDetails _encryptionCredentialDetails;


        private DisplayNotificationsManager _displayNotificationsManager;
        private ReceiptPrintManager _receiptPrintManager;
        /// <summary>
        /// Non-null only while StartPayment runs on a background task. It is volatile because
        /// AbortCurrentPayment and IsTransactionInProgress read it from other threads.
        /// </summary>
        private volatile PinpadTransaction _currentTransaction;
        /// <summary>
        /// The most recently finished transaction, whatever its outcome; the Custom1 command sends
        /// a status query for it.
        /// </summary>
        private PinpadTransaction _lastTransaction = null;
        /// <summary>
        /// Replaced only when a finished transaction stored at least one receipt, so a later
        /// payment without receipts leaves the ticket that ReprintLastTicket prints untouched.
        /// </summary>
        private PinpadTransaction _lastTransactionWithReceipt = null;
        /// <summary>
        /// Default currency for payment requests; item 8 of the OpenDevice parameters replaces it.
        /// </summary>
        private string _currency = "EUR";
        private bool _printMerchantReceipt;
#endregion

#region overrides
        public override bool CanAbort => true;
        public override bool AcceptsTrackdata => false;
        public override bool NeedsTrackdata => false;

        /// <summary>
        /// Removes only the log handler. When logging is enabled, this expects OpenDevice to have
        /// created _client first.
        /// </summary>
        public override void CloseDevice()
        {
            if(_enableAdyenClientLogging)
            {
                _client.LogCallback -= Client_LogCallback;
                Log("Adyen log callback removed");
            }
        }
        /// <summary>
        /// Item positions after splitting on ';': 0 terminal ID (sent as POIID), 1 terminal IP, 2
        /// port, 3 logical POS ID (SaleID and transaction ID prefix), 4 merchant account, 5 key
        /// identifier, 6 key password. Optional items are 7 "TEST", 8 currency and 9
        /// "PRINT_MERCHANT_RECEIPT". Empty fields are removed before counting, so "a;;b" yields two
        /// items and later values move to lower positions. Returns InvalidParameter for fewer than
        /// seven items and DeviceNotInitialized if any step throws.
        /// </summary>
        public override PosDevice.DeviceError OpenDevice(string DeviceName, string LogicalName, string Parameters)
        {
            try
            {
                string[] parameterItems = Parameters.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                if (parameterItems.Length < 7)
                {
                    Log("OpenDevice error, minimum 7 parameters expected, rest are optional, sample:TerminalID;TerminalIP;LocalPort;LogicalPOSID;MechantAccount;test_key;KeyPassword;TEST;EUR;PRINT_MERCHANT_RECEIPT");
                    return PosDevice.DeviceError.InvalidParameter;
                }

                // Created before the other objects. The decrypt callback reads _posPaymentLocalApi
                // and _encryptionCredentialDetails only when invoked, and both are assigned
                // further down this method.
                _displayNotificationsManager = new DisplayNotificationsManager(MessageEvent, Log, IsTransactionInProgress, DecryptNotificationJsonMessage);
                terminalId = parameterItems[0];
                _terminalIP = parameterItems[1];
                // TryParse sets the out field to 0 on failure, so the default has to be restored
                // here.
                if (!int.TryParse(parameterItems[2], out _callBackEndpointPort))
                {
                    _callBackEndpointPort = 8080;
                }

                _logicalPOSID = parameterItems[3];
                string terminalUrl = "https://" + _terminalIP + ":8443/nexo/";

                string merchantAccount = parameterItems[4];
                string adyenKeyId = parameterItems[5];
                string adyenPassword = parameterItems[6];
                // Uppercasing makes the check case-insensitive, so "test" also selects test mode.
                // A missing item 7, or any other word in it, selects the live environment.
                bool testMode = (parameterItems.Length >= 8 && parameterItems[7].ToUpper() == "TEST");
                Log($"Environment:{(testMode ? "TEST" : "PROD")}");

                #region Optional parameters
                //currency
                if (parameterItems.Length >= 9)
                {
                    _currency = parameterItems[8];
                }
                Log("Currency set to:" + _currency);

                // Same pattern as test mode: only this word in item 9, in any case, lets
                // ReceiptPrintManager print cashier receipts instead of skipping them.
                _printMerchantReceipt = (parameterItems.Length >= 10 && parameterItems[9].ToUpper() == "PRINT_MERCHANT_RECEIPT");
                Log($"Print merchant receipt:{_printMerchantReceipt}");
                #endregion
                _receiptPrintManager = new ReceiptPrintManager(PrintEvent, Log, _printMerchantReceipt);

                Config config = new Config()
                {
                    Endpoint = terminalUrl,
                    Environment = testMode ? Adyen.Model.Enum.Environment.Test : Adyen.Model.Enum.Environment.Live,
                    MerchantAccount = merchantAccount
                };

                Log("Terminal URL:" + terminalUrl);
                Log("Merchant account:" + merchantAccount);



                _client = new Client(config);
                _posPaymentLocalApi = new PosPaymentLocalApi( _client);
                if (_enableAdyenClientLogging)
                {
                    _client.LogCallback += Client_LogCallback;
                }

                // Key and crypto versions are fixed at 1. Identifier and password come from items
                // 5 and 6 and protect every request as well as notification decryption.
                _encryptionCredentialDetails = new EncryptionCredentialDetails()
                {
                    AdyenCryptoVersion = 1,
                    KeyIdentifier = adyenKeyId,
                    Password = adyenPassword,
                    KeyVersion = 1
                };
                Log("Encryption details created");

                return PosDevice.DeviceError.Success;
            }
            catch (Exception ex)
            {
                // Only the message is logged. Fields assigned before the failure keep their
                // values, and the caller sees DeviceNotInitialized.
                Log(ex.Message);
                return PosDevice.DeviceError.DeviceNotInitialized;
            }
        }
        /// <summary>
        /// Callback for DisplayNotificationsManager. It needs OpenDevice to have finished, since
        /// both fields it reads are set late in that method.
        /// </summary>
        private string DecryptNotificationJsonMessage(string rawNotification)
        {
            return _posPaymentLocalApi.DecryptNotification(rawNotification, _encryptionCredentialDetails);
        }
        /// <summary>
        /// Also handed to DisplayNotificationsManager; true exactly while StartPayment holds a
        /// transaction.
        /// </summary>
        private bool IsTransactionInProgress()
        {
            return _currentTransaction != null;
        }
        public override EftDeviceBase.EftResults StartTransaction(EftDeviceBase.EftCommands command, double Amount, long CasherId, long TicketId, string transactionIdentifier)
        {
            return StartTransaction(command, Amount, CasherId, TicketId, string.Empty, transactionIdentifier);
        }


        /// <summary>
        /// Sale, Refund and ReprintLastTicket start work on the thread pool and return Success at
        /// once, meaning only that the work began. Approval or failure arrives later through
        /// MessageEvent. AbortTransaction runs synchronously, so a failed abort request comes back
        /// as DeviceError. Amount arrives as a double and is cast to decimal for the terminal
        /// request.
        /// </summary>
        public override EftDeviceBase.EftResults StartTransaction(EftDeviceBase.EftCommands command, double Amount, long CasherId, long TicketId, string OptionalData, string transactionIdentifier)
        {
            //CasherId = for Alvono it can be a Casher id
            //InvoiceId = for Alvono it is the ticket number
            Log($"Starting transaction:{command},{Amount},{CasherId},{TicketId}");

            switch (command)
            {
                case EftCommands.Sale:
                    Task.Run(() =>
                    {
                        StartPayment((decimal)Amount, TicketId);
                    });
                    return EftResults.Success;
                case EftCommands.Refund:
                    Task.Run(() =>
                    {
                        StartPayment((decimal)Amount, TicketId, true);
                    });
                    return EftResults.Success;
                case EftCommands.ReprintLastTicket:
                    Task.Run(() =>
                    {
                        ReprintLastTicket();
                    });
                    return EftResults.Success;
                case EftCommands.AbortTransaction:
                    try
                    {
                        AbortCurrentPayment();
                        return EftResults.Success;
                    }
                    catch (Exception exc)
                    {
                        Log(exc.Message);
                        return EftResults.DeviceError;
                    }
                case EftCommands.Custom1:
                    try
                    {
                        VerifyStatus(_lastTransaction);

                    }
                    catch (Exception exc)
                    {
                        Log(exc.Message);
                    }
                    return EftResults.DeviceError;
                // Commands without support here fall through to the default and report
                // DeviceError.
                case EftCommands.ReprintLastTwoChipknipTickets:
                case EftCommands.AbortCardPrefetch:
                case EftCommands.SendChipTransactions:
                case EftCommands.CancelLastTransaction:
                case EftCommands.Custom2:
                case EftCommands.Custom4:
                case EftCommands.Custom5:
                default:
                    return EftResults.DeviceError;

            }
        }

        /// <summary>
        /// Reprints the stored, already formatted receipts of the last transaction that had any.
        /// Reports TransactionApproved on success, and TransactionFailed when none is stored or
        /// printing throws.
        /// </summary>
        private void ReprintLastTicket()
        {
            try
            {
                _displayNotificationsManager.DisplayCashierMsg("Reprint last ticket");

                if (_lastTransactionWithReceipt == null)
                {
                    MessageEvent(EftMessagesEnum.TransactionFailed, "", "");
                    _displayNotificationsManager.DisplayCashierMsg("No last ticket found");
                    return;
                }
                _receiptPrintManager.Reprint(_lastTransactionWithReceipt);

                _displayNotificationsManager.DisplayCashierMsg("Reprint success");
                MessageEvent(EftMessagesEnum.TransactionApproved, "", "");
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                MessageEvent(EftMessagesEnum.TransactionFailed, "", "");
                _displayNotificationsManager.DisplayCashierMsg("Reprint failed");
            }
        }

#endregion

#region privates
        /// <summary>
        /// Nine lowercase hex characters from a fresh GUID; "3f2a9c1b-0d..." gives "3f2a9c1b0".
        /// Every request gets its own ID. Abort and status requests name the payment through its
        /// stored ServiceID in MessageReference.
        /// </summary>
        private string GenerateServiceID()
        {
            return Guid.NewGuid().ToString().Replace("-", "").Substring(0, 9);
        }
        /// <summary>
        /// Joins the logical POS ID and the ticket number padded to at least four digits. "POS1"
        /// with ticket 42 gives "POS1_0042". Ticket 12345 gives "POS1_12345" because PadLeft never
        /// truncates.
        /// </summary>
        private string GenerateTransactionID(long TicketId)
        {
            return $"{_logicalPOSID}_{TicketId.ToString().PadLeft(4, '0')}";
        }

        /// <summary>
        /// Runs on a background task. Normally one blocking TerminalApiLocal call returns the
        /// payment result, and ProcessTransactionResponse reports it. An HTTP client error leaves
        /// the outcome unknown, so a status-query loop recovers it. Other exceptions are reported
        /// as failures. The finally block archives and clears _currentTransaction.
        /// </summary>
        private void StartPayment(decimal amount, long ticketNumber, bool isRefund = false)
        {
            string transactionType = "Payment";
            try
            {
                if (isRefund)
                {
                    transactionType = "Unreferenced refund";
                }
                Log($"Starting transaction:{transactionType}, amount:{amount}, currency:EUR, ticket number:{ticketNumber}");
                // Set before the request so IsTransactionInProgress reports true and
                // AbortCurrentPayment has a payment to reference. Its ServiceID is filled in
                // below, once the header exists.
                _currentTransaction = new PinpadTransaction();
                //String serviceID, amount, and POIID are unique data for each transaction
                //You can change ServiceID, amount, and POIID to customize the payment
                PaymentRequest paymentRequest = new PaymentRequest();
                paymentRequest.PaymentTransaction = new PaymentTransaction
                {
                    AmountsReq = new AmountsReq()
                    {
                        Currency = this._currency,
                        RequestedAmount = amount
                    }
                };
  
                SaleToPOIRequest saleToPoiRequestNew = new SaleToPOIRequest()
                {
                    MessageHeader = new MessageHeader()
                    {
                        MessageClass = MessageClassType.Service,
                        MessageCategory = MessageCategoryType.Payment,
                        MessageType = MessageType.Request,
                        SaleID = _logicalPOSID,
                        ServiceID = GenerateServiceID(),
                        POIID = terminalId
                    },
                    MessagePayload = paymentRequest
                };
 
                // Stored so abort and status requests can point at this payment by its ServiceID.
                _currentTransaction.ServiceID = saleToPoiRequestNew.MessageHeader.ServiceID;
                _currentTransaction.Amount = amount;
                _currentTransaction.IsRefund = isRefund;
 
                paymentRequest.SaleData = new SaleData()
                {
                    //Fill in Sale POS Data
                    SaleToAcquirerData = new SaleToAcquirerData()
                    {
                        ApplicationInfo = PluginApplicationInfo.CreateApplicationInfo(this._logicalPOSID)
                    },
                    SaleTransactionID = new TransactionIdentification()
                    {
                        TimeStamp = DateTime.Now,
                        TransactionID = GenerateTransactionID(ticketNumber)
                    }
                };
 
                // Recorded as sent, e.g. "POS1_0042" for ticket 42.
                _currentTransaction.TransactionID = paymentRequest.SaleData.SaleTransactionID.TransactionID;
                // A refund reuses the payment request with PaymentType Refund. No original
                // transaction is referenced, hence the "Unreferenced refund" label.
                if (isRefund)
                {
                    paymentRequest.PaymentData = new PaymentData()
                        {PaymentType = PaymentType.Refund};
                }
                // Blocks this background task until the terminal answers. The result and receipts
                // are taken from the returned payload.
                SaleToPOIResponse res = _posPaymentLocalApi.TerminalApiLocal(saleToPoiRequestNew,
                    _encryptionCredentialDetails);
                Log("Transaction response received");
                ProcessTransactionResponse(res.MessagePayload);

            }
            catch (Adyen.HttpClient.HttpClientException exception1)
            {
                // An HTTP failure leaves the payment's state on the terminal unknown. The loop
                // queries its status every second until a final answer arrives, and shows the
                // attempt count to the cashier.
                Log(exception1.Message);
                Log("Http exception occured, starting transaction verify status loop");
                int verifyTimeoutCoutner = 0;
                do
                {
                    verifyTimeoutCoutner++;
                    _displayNotificationsManager.DisplayCashierMsg($"Timeout, checking ({verifyTimeoutCoutner})");
                    Task.Delay(1000).GetAwaiter().GetResult();
                    SaleToPOIResponse verifyResponse = VerifyStatus(_currentTransaction);
                    if (verifyResponse != null)
                    {
                        // Only a TransactionStatusResponse is examined. A null response or any
                        // other payload leads to another attempt.
                        if (verifyResponse.MessagePayload is TransactionStatusResponse)
                        {
                            TransactionStatusResponse status = (TransactionStatusResponse)verifyResponse.MessagePayload;
                            // Success means the terminal found the original payment. If it
                            // repeated the original response, ProcessTransactionResponse reports
                            // that payload's approval or failure and prints its receipts. Without
                            // a repeated body, approval is reported with no receipt data.
                            if (status.Response.Result == ResultType.Success)
                            {
                                if(status.RepeatedMessageResponse != null)
                                {
                                    var receiptResponse = status.RepeatedMessageResponse;
                                    if (receiptResponse != null && receiptResponse.RepeatedResponseMessageBody != null)
                                    {
                                        ProcessTransactionResponse(receiptResponse.RepeatedResponseMessageBody.MessagePayload);
                                    }
                                    else
                                    {
                                        MessageEvent(EftMessagesEnum.TransactionApproved, "No receipt data", "");
                                    }
                                }
                                else
                                {
                                    MessageEvent(EftMessagesEnum.TransactionApproved, "No receipt data", "");
                                }
                                //exit loop,we have receipt data to print
                                break;
                            }
                            else if (status.Response.Result == ResultType.Failure)
                            {
                                if (status.Response.ErrorCondition != null)
                                {
                                    // This wait comes on top of the one at the start of the loop,
                                    // so in-progress checks run about two seconds apart.
                                    if (status.Response.ErrorCondition == ErrorConditionType.InProgress)
                                    {
                                        //TransactionStatusResponse in verify status has this status  if the original transaction that is being checked is still in progress
                                        //Informing the user about it and not exiting loop.
                                        _displayNotificationsManager.DisplayCashierMsg("Transaction still in progress...");
                                        Task.Delay(1000).GetAwaiter().GetResult();

                                    }
                                    else //fail, or anything that we can't handle.
                                    {
                                        // Any other error condition ends the loop as a failure,
                                        // with the condition's name as the message's second text.
                                        MessageEvent(EftMessagesEnum.TransactionFailed, "Failed", $"{status.Response.ErrorCondition}");
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                while (true);
                Log("Transaction verify status loop finished");
            }
            catch (Exception exc)
            {
                // Handles exceptions from the try block other than HttpClientException. It shows
                // the exception text as a display message, then reports TransactionFailed.
                _displayNotificationsManager.DisplayCashierMsg($"Payment failed");
                Log(transactionType + " transaction failed with exception " + exc.Message);
                MessageEvent(EftMessagesEnum.DisplayMessage, exc.Message, "");
                MessageEvent(EftMessagesEnum.TransactionFailed, "", "");
                Log(exc.Message);
            }
            finally
            {
                // Runs on every path, so _currentTransaction is always cleared and a new payment
                // can start. _lastTransactionWithReceipt is replaced only if
                // ProcessTransactionResponse stored receipts on this transaction.
                if (_currentTransaction.PrintData.Count > 0)
                {
                    _lastTransactionWithReceipt = _currentTransaction;
                }
                _lastTransaction = _currentTransaction;
                _currentTransaction = null;
            }
        }

        /// <summary>
        /// Does nothing when no payment is running. Otherwise it sends an abort under its own new
        /// ServiceID, whose MessageReference names the running payment's ServiceID. Exceptions
        /// propagate to StartTransaction, which reports DeviceError.
        /// </summary>
        private void AbortCurrentPayment()
        {
            if (_currentTransaction == null)
                return;

            SaleToPOIRequest abortSaleToPoiRequestNew = new SaleToPOIRequest()
            {
                MessageHeader = new MessageHeader()
                {
                    MessageClass = MessageClassType.Service,
                    MessageCategory = MessageCategoryType.Abort,
                    MessageType = MessageType.Request,
                    SaleID = _logicalPOSID,
                    ServiceID =  GenerateServiceID(),
                    POIID = terminalId
                },
                MessagePayload = new AbortRequest()
                {
                    AbortReason = "MerchantAbort",
                    MessageReference = new MessageReference()
                    {
                        MessageCategory = MessageCategoryType.Payment,
                        SaleID = _logicalPOSID,
                        ServiceID = _currentTransaction.ServiceID
                    }
                }
            };
            Log("Abort request for transaction: " + _currentTransaction.ServiceID);
            _posPaymentLocalApi.TerminalApiLocal(abortSaleToPoiRequestNew, _encryptionCredentialDetails);
            Log("Abor request success");
        }

        /// <summary>
        /// Returns null for a null transaction or when the request throws. ReceiptReprintFlag with
        /// both receipt types asks the terminal to repeat the receipts in its reply. StartPayment's
        /// recovery loop passes those receipts to ProcessTransactionResponse.
        /// </summary>
        private SaleToPOIResponse VerifyStatus(PinpadTransaction pinpadTransaction)
        {
            if (pinpadTransaction == null)
                return null;
            Log("Verify status for transaction:" + pinpadTransaction.ServiceID);
            try
            {

                SaleToPOIRequest transactionStatusRequest = new SaleToPOIRequest()
                {
                    MessageHeader = new MessageHeader()
                    {
                        MessageClass = MessageClassType.Service,
                        MessageCategory = MessageCategoryType.TransactionStatus,
                        MessageType = MessageType.Request,
                        SaleID = _logicalPOSID,
                        ServiceID = GenerateServiceID(),
                        POIID = terminalId
                    },
                    MessagePayload = new TransactionStatusRequest()
                    {
                        ReceiptReprintFlag = true,
                        DocumentQualifier = new[] {DocumentQualifierType.CashierReceipt, DocumentQualifierType.CustomerReceipt},
                        MessageReference = new MessageReference()
                        {
                            SaleID = _logicalPOSID,
                            ServiceID = pinpadTransaction.ServiceID,
                            MessageCategory = MessageCategoryType.Payment
                        }
                    }
                };
                return _posPaymentLocalApi.TerminalApiLocal(transactionStatusRequest, _encryptionCredentialDetails);
            }
            catch (Exception exc)
            {
                Log(exc.Message);
                return null;
            }
        }

#endregion
        private string GetPluginName()
        {
            return "AdyenEftDevice";
        }
        private void Client_LogCallback(string message)
        {
            Log("AdyenLog:" + message);
        }
        /// <summary>
        /// Acts only on PaymentResponse payloads; anything else is ignored. On success, receipts
        /// are printed and attached to _currentTransaction before card details are stored and
        /// approval is reported. cardHash and lastCardnumber both receive the masked card number.
        /// </summary>
        private void ProcessTransactionResponse(object messagePayload)
        {

            if (messagePayload is PaymentResponse)
            {
                PaymentResponse pr = (PaymentResponse)messagePayload;
                if (pr.Response.Result == ResultType.Success)
                {
                    _receiptPrintManager.HandleReceiptPrinting(_currentTransaction, pr.PaymentReceipt);

                    // Missing acquirer or card data gives empty strings rather than null, through
                    // ?. and ??.
                    approvalCode = pr.PaymentResult.PaymentAcquirerData?.ApprovalCode ?? "";
                    cardHash = pr.PaymentResult.PaymentInstrumentData?.CardData?.MaskedPAN ?? "";
                    lastCardName = pr.PaymentResult.PaymentInstrumentData?.CardData?.PaymentBrand ?? "";
                    lastCardnumber = pr.PaymentResult.PaymentInstrumentData?.CardData?.MaskedPAN ?? "";

                    Log("Transaction approved");
                    MessageEvent(EftMessagesEnum.DisplayMessage, "Approved", "");
                    MessageEvent(EftMessagesEnum.TransactionApproved, "", "");
                }
                else if (pr.Response.Result == ResultType.Failure)
                {
                    Log("Transaction failed");
                    MessageEvent(EftMessagesEnum.DisplayMessage, "Failed",
                        pr.Response.ErrorCondition.HasValue ? pr.Response.ErrorCondition.ToString() : "");
                    MessageEvent(EftMessagesEnum.TransactionFailed, "", "");
                }
            }
        }
        /// <summary>
        /// Every log line goes through DeviceLogger, prefixed with "AdyenEftDevice ".
        /// </summary>
        private void Log(string msg)
        {
            DeviceLogger($"{GetPluginName()} {msg}");
        }
    }

}
