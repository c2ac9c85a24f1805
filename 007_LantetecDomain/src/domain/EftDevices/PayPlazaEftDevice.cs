/*
 * Runs card payments, refunds and receipt reprints by exchanging single-property JSON messages
 * with a remote payment service through an HTTP relay. OpenDevice reads the settings and starts a
 * background worker. StartTransaction stores the command, ticket and amount in shared fields and
 * signals an AutoResetEvent, then returns at once. The worker wakes and connects to the service;
 * for a sale or refund it also checks that the pinpad accepts TCP. It then posts the start or
 * print request and polls the relay for each next message until one asks for a disconnect.
 * Collected receipts go out through PrintEvent, and the outcome through MessageEvent.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Threading;
using Lantetec.Domain.Utils;
using System.Text;
using System.Net.Security;
using System.Net.Sockets;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lantetec.Domain.EftDevices
{
    /// <summary>
    /// Fields are shared between the caller's thread and the worker thread, so StartTransaction
    /// writes the request fields before it signals the worker.
    /// </summary>
    public class PayPlazaEftDevice : EftDeviceBase
    {
        /// <summary>
        /// Sent in every request body and as the id query parameter on every relay call.
        /// </summary>
        string ECRID;
        string CertificateName;
        string CertificatePassword;
        string BaseURL;
        /// <summary>
        /// Every Post and GetNextResponse call goes to this address with "?id=" and ECRID appended;
        /// a non-empty fifth parameter replaces it.
        /// </summary>
        string RelayURL = "https://eft-relay.example/api/PayplazaFunction";

        X509Certificate2 certificate;
        /// <summary>
        /// Filled from the connect-complete reply on each run and used by ConnectToPinpad in the
        /// same run.
        /// </summary>
        string PinpadIPAddress;
        int PinpadPort =0;
        /// <summary>
        /// The first print command of a run fills Receipt1 and later ones fill Receipt2; both are
        /// cleared at the start of each run.
        /// </summary>
        public string[] Receipt1;
        public string[] Receipt2;

        Thread TransactionThread;
        /// <summary>
        /// An AutoResetEvent lets one WaitOne through per Set and then resets, so a Set made while
        /// the worker is busy is kept for its next wait.
        /// </summary>
        AutoResetEvent StartTransactionEvent;

        enum TransactionResults { Success, Failed, NeedsReprint };
        
        /// <summary>
        /// Written by ConnectToPayPlaza, StartPayment and ReprintReceipt; HandleTransaction reads
        /// it afterwards to choose the cashier messages.
        /// </summary>
        TransactionResults TransactionResult;

        enum TransactionTypes { StartPayment, StartRefund, ReprintReceipt, Quit };

        TransactionTypes TransactionType;

        /// <summary>
        /// A double-quote character, used to build the JSON request bodies by hand.
        /// </summary>
        private const string Q = "\"";

        long TicketNumber;
        /// <summary>
        /// The amount in cents, sent as "units" in the start message.
        /// </summary>
        int TransactionAmount;

        /// <summary>
        /// Set by the worker while it handles a run; StartTransaction refuses new commands while it
        /// is true.
        /// </summary>
        bool TransactionInProgress;

        #region Public Methods

        /// <summary>
        /// Parameters are split on '|': ECRID, certificate file, certificate password, base URL and
        /// relay URL. For "R1|||" ECRID becomes "R1" and the next three fields take their built-in
        /// defaults. With only "R1", those fields stay null and the relay URL keeps its default.
        /// </summary>
        public override DeviceError OpenDevice(string DeviceName, string LogicalName, string Parameters)
        {
            DeviceLogger("PayPlaza payment plugin started.");
            DeviceLogger("Parameters ECRID|Certificate filename (optional)|Certficate password (optional)|URL (optional)");
            DeviceLogger("Default certificate name is pp.p12, default password = <certificate-password>, default url is (test) https://cert.payplaza.com:32001/ecr-ws-dev4/rest/ecr/4.0/");
            
            string[] ppp = Parameters.Split('|');
            ECRID = ppp[0];
            if(ppp.Length>1)
                CertificateName = string.IsNullOrEmpty(ppp[1]) ? "pp.p12" : ppp[1];
            if(ppp.Length>2)
                CertificatePassword = string.IsNullOrEmpty(ppp[2]) ? "<certificate-password>" : Encryption.Decode(ppp[2]);
            if (ppp.Length > 3)
                BaseURL = string.IsNullOrEmpty(ppp[3]) ? "https://cert.payplaza.com:32001/ecr-ws-dev4/rest/ecr/4.0/" : ppp[3];
            // An empty or absent fifth field keeps the relay URL set in the field initializer.
            if (ppp.Length > 4 && !string.IsNullOrEmpty(ppp[4]))
                RelayURL = ppp[4];

            StartTransactionEvent = new AutoResetEvent(false);

            // One worker is started per OpenDevice. As a background thread, it does not keep the
            // process alive.
            TransactionThread = new Thread(TransactionThreadHandler);
            TransactionThread.Name = "PayPlaza thread";
            TransactionThread.IsBackground = true;
            TransactionThread.Priority = ThreadPriority.Normal;
            TransactionThread.Start();

            isDeviceOpen = true;
            return DeviceError.Success;
        }

        /// <summary>
        /// Abort is not offered; StartTransaction rejects AbortTransaction and AbortCardPrefetch in
        /// the same way.
        /// </summary>
        public override bool CanAbort
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The worker sees Quit only when it next wakes. If a run is in progress, the Set is kept
        /// by the event and the loop ends after that run.
        /// </summary>
        public override void CloseDevice()
        {
            TransactionType = TransactionTypes.Quit;
            // The null-conditional guards a close made before OpenDevice created the event.
            StartTransactionEvent?.Set();
        }

        /// <summary>
        /// Success here only means the command was queued. The payment outcome arrives later
        /// through MessageEvent from the worker thread; CasherId and transactionIdentifier are not
        /// used.
        /// </summary>
        public override EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string transactionIdentifier)
        {
            // Reset here and set again from the print command's merchant receipt flag.
            signatureNeeded = false;
            DeviceLogger($"PayPlaza start transaction {command} InProgress {TransactionInProgress}");
            if (TransactionInProgress)
                return EftResults.Failed;

            if(!isDeviceOpen)
                return EftResults.Failed;

            // Only Sale, Refund and ReprintLastTicket start work; every other command fails
            // without waking the worker.
            switch (command)
            {
                case EftCommands.SignOn:
                case EftCommands.SignOff:
                case EftCommands.AbortCardPrefetch:
                case EftCommands.AbortTransaction:
                    return EftResults.Failed;

                case EftCommands.Refund:
                    TransactionType = TransactionTypes.StartRefund;
                    break;

                case EftCommands.ReprintLastTicket:
                    TransactionType = TransactionTypes.ReprintReceipt;
                    break;

                case EftCommands.Sale:
                    TransactionType = TransactionTypes.StartPayment;
                    break;

                default:
                    return EftResults.Failed;
            }

            TicketNumber = TicketId;
            // Multiplying by 100 can land slightly off in binary floating point. Rounding to the
            // nearest integer brings 19.99 back to 1999 cents.
            TransactionAmount = (int)Math.Round(Amount * 100);
            // TicketNumber and TransactionAmount are assigned before the Set, so the woken worker
            // sees this request's values.
            StartTransactionEvent.Set();
            return EftResults.Success;
        }
        #endregion

        #region Private Methods
        private void TransactionThreadHandler()
        {
            // The try sits inside the while. An exception ends only the current run and is logged,
            // and the loop goes back to waiting; the break on Quit leaves the loop itself.
            while(true)
            try
            {
                // Cleared before blocking so StartTransaction accepts the next command while the
                // worker is idle.
                TransactionInProgress = false;
                    StartTransactionEvent.WaitOne();
                    
                    DeviceLogger($"PayPlaza thread started for {TransactionType}");

                    TransactionInProgress = true;

                    if (TransactionType == TransactionTypes.Quit)
                        break;

                    // Cleared so SendReceipts prints only receipts gathered in this run.
                    Receipt1 = null;
                    Receipt2 = null;
                    if (TransactionType == TransactionTypes.ReprintReceipt)
                    HandleReprint();
                else
                    HandleTransaction();
            }
            catch (Exception ex)
            {
                DeviceLogger("Exception in PayPlaza Transaction Thread " + ex.Message);
            }
        }

        /// <summary>
        /// On success, the collected receipts are printed, then empty cashier lines and an approval
        /// are sent; on failure, a bilingual failure text is shown and the reprint is reported as
        /// failed.
        /// </summary>
        private void HandleReprint()
        {
            if (ReprintReceipt())
            {
                SendReceipts();
                MessageEvent(EftMessagesEnum.DisplayCasherMessage, string.Empty, string.Empty);
                MessageEvent(EftMessagesEnum.TransactionApproved, string.Empty, string.Empty);
            }
            else
            {
                MessageEvent(EftMessagesEnum.DisplayCasherMessage,
                    "HERPRINTEN NIET GELUKT",
                    "REPRINT NOT SUCCESFUL"
                    );
                MessageEvent(EftMessagesEnum.TransactionFailed,
                    "HERPRINTEN NIET GELUKT",
                    "REPRINT NOT SUCCESFUL");
            }
        }

        /// <summary>
        /// StartPayment's return value is ignored; the outcome is read from TransactionResult.
        /// NeedsReprint, set when the service reports an unprinted receipt at connect, prints
        /// nothing and tells the cashier to reprint. Otherwise any collected receipts are printed
        /// even for a failed payment.
        /// </summary>
        private void HandleTransaction()
        {
            StartPayment();

            if (TransactionResult == TransactionResults.NeedsReprint)
            {
                MessageEvent(EftMessagesEnum.DisplayCasherMessage,
                    "LAATSTE BON NIET GEPRINT",
                    "HERPRINT BON"
                    );
                MessageEvent(EftMessagesEnum.TransactionFailed,string.Empty,string.Empty);
            }
            else
            {
                SendReceipts();
                MessageEvent((TransactionResult == TransactionResults.Success) ? EftMessagesEnum.TransactionApproved : EftMessagesEnum.TransactionFailed, string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// The merchant copy (Receipt2) is printed before Receipt1. Lines are joined with '|', so
        /// ["A","B"] becomes "$MERCHANTRECEIPT$A|B".
        /// </summary>
        private void SendReceipts()
        {
            if (Receipt2 != null)
            {
                string receipt = "$MERCHANTRECEIPT$" + string.Join("|", Receipt2);
                PrintEvent(receipt, false);
            }

            if (Receipt1 != null)
            {
                string receipt = string.Join("|", Receipt1);
                 PrintEvent(receipt, false);
            }
        }

        /// <summary>
        /// A connect result of NeedsReprint is not Failed, so the reprint goes ahead exactly when
        /// the service asks for one. The finally block posts a disconnect on every path after a
        /// successful connect, including the returns inside the try.
        /// </summary>
        public bool ReprintReceipt()
        {
            
            TransactionResult = TransactionResults.Failed;
            Receipt1 = null;
            Receipt2 = null;
            
            // Initiate connection
            ConnectToPayPlaza();
            if ( TransactionResult == TransactionResults.Failed)
                return false;

            try
            {
                string response = PrintRequestMessage();

                // An empty string here means the relay reply body was empty.
                if (response == string.Empty)
                    return false;

                while (true)
                {
                    string nextActions = string.Empty;

                    // A failed poll returns an empty string, which cannot be parsed as an object,
                    // so it ends in the catch. A body with no property gives a null record and
                    // also ends there.
                    JObject msg = JObject.Parse(response);
                    JProperty messageRecord = GetFirstObject(msg.Properties());

                    if (messageRecord.Name == "printCommandMessage")
                    {
                        PayPlazaPrinterCommandMessage printCommand = messageRecord.Value.ToObject<PayPlazaPrinterCommandMessage>();

                        nextActions = ProcessPrintCommandMessage(printCommand);
                    }

                    // Messages other than print commands are skipped, and the loop keeps polling
                    // until a print completion asks for a disconnect.
                    if (nextActions == "sendDisconnectMessage")
                    {
                        TransactionResult = TransactionResults.Success;
                        return true;
                    }
                   response = GetNextResponse();
                }
            }
            catch (Exception ex)
            {
                DeviceLogger("Reprint receipt exception " + ex.Message);
                MessageEvent(EftMessagesEnum.DisplayCasherMessage,
                    "VERBINDING VERBROKEN",
                    "CONTROLEER BETALING/HERPRINT BON"
                    );
                TransactionResult = TransactionResults.Failed;
                return false;
            }
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// If the connect fails with NeedsReprint, a disconnect is posted before returning; with
        /// Failed, none is posted. Past the connect, the finally block disconnects on every exit.
        /// </summary>
        public bool StartPayment()
        {
            TransactionResult = TransactionResults.Failed;

            // Initiate connection
            if (!ConnectToPayPlaza())
            {
                if (TransactionResult == TransactionResults.NeedsReprint)
                    Disconnect();

                return false;
            }

            MessageEvent(EftMessagesEnum.DisplayCasherMessage,
                    "UW KAART AUB",
                    "YOUR CARD PLEASE"
                    );

            try
            {
                // The pinpad check uses the wake-up address and port taken from this run's connect
                // reply.
                if(!ConnectToPinpad())
                {
                    TransactionResult = TransactionResults.Failed;
                    MessageEvent(EftMessagesEnum.DisplayCasherMessage,
                        "GEEN VERBINDING MET PINPAD",
                        "NO CONNECTION WITH PINPAD"
                        );
                    return false;
                }


                // Posts the start message; its reply is the first message the loop handles.
                string response = Payment();

                if (response == string.Empty)
                    return false;

                while (true)
                {
                    string nextActions = string.Empty;

                    JObject msg = JObject.Parse(response);
                    JProperty messageRecord = GetFirstObject(msg.Properties());

                    // Status updates only change the cashier display and do not set nextActions,
                    // so the loop polls again.
                    if (messageRecord.Name == "transactionUpdateMessage")
                    {
                        TransactionUpdateMessage updateMessage = messageRecord.Value.ToObject<TransactionUpdateMessage>();

                        ProcessTransactionUpdate(updateMessage);
                    }

                    else if (messageRecord.Name == "transactionCompleteMessage")
                    {
                        TransactionCompleteMessage completeMessage = messageRecord.Value.ToObject<TransactionCompleteMessage>();

                        // Only the exact code "SUCCESS" counts as success; any other code marks
                        // the payment failed.
                        TransactionResult = (completeMessage.resultCode == "SUCCESS") ? TransactionResults.Success : TransactionResults.Failed;

                        // If nextAction is not the disconnect request, the loop keeps polling, for
                        // example for the receipts that follow.
                        nextActions = completeMessage.nextAction;
                    }
                    else if (messageRecord.Name == "printCommandMessage")
                    {
                        PayPlazaPrinterCommandMessage printCommand = messageRecord.Value.ToObject<PayPlazaPrinterCommandMessage>();

                        nextActions = ProcessPrintCommandMessage(printCommand);
                    }
                    else if (messageRecord.Name == "abortMessage")
                    {
                        // An abort ends the run at once; the finally block still posts a
                        // disconnect.
                        TransactionResult = TransactionResults.Failed;
                        return false;
                    }

                    // Both a completion and a print completion can end the exchange; the result
                    // set by the last completion message stands.
                    if (nextActions == "sendDisconnectMessage")
                        return true;
                    
                    response = GetNextResponse();
                }
            }
            catch (Exception ex)
            {
                DeviceLogger("StartPayment exception " + ex.Message);
                MessageEvent(EftMessagesEnum.DisplayCasherMessage,
                    "VERBINDING VERBROKEN",
                    "CONTROLEER BETALING/HERPRINT BON"
                    );
                TransactionResult = TransactionResults.Failed;
                return false;
            } 
            finally
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Maps known status codes to bilingual cashier text; any other status is ignored.
        /// </summary>
        private void ProcessTransactionUpdate(TransactionUpdateMessage updateMessage)
        {
            switch (updateMessage.status)
            {

                case "AUTHORIZATION_OK":
                    MessageEvent(EftMessagesEnum.DisplayCasherMessage,
                    "AUTHORIZED", string.Empty);
                    break;

                case "ABORTED":
                case "CANCELED":
                    MessageEvent(EftMessagesEnum.DisplayCasherMessage, "AFGEBROKEN", "CANCELLED");
                    break;

                case "DECLINED_BY_CARD":
                    MessageEvent(EftMessagesEnum.DisplayCasherMessage, "NIET AKKOORD", "DECLINED");
                    break;

                case "PAYMENT_APPLICATION_SELECTED":
                    MessageEvent(EftMessagesEnum.DisplayCasherMessage, "TRANSACTIE BEZIG", "IN PROGRESS");
                    break;
            }
        }

        /// <summary>
        /// Returns the first property or null for an empty object. Each message is an object with
        /// one property whose name gives its type, such as {"abortMessage":{...}}.
        /// </summary>
        private JProperty GetFirstObject(IEnumerable<JProperty> enumerable)
        {
            foreach (JProperty item in enumerable)
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Copies card name, authorisation code, terminal id and the merchant-receipt flag into the
        /// base class fields. It acknowledges the print with a SUCCESS result before storing the
        /// lines, then expects a printCompleteMessage and returns its nextAction. Any other reply
        /// throws, which the caller's catch turns into a failed run.
        /// </summary>
        private string ProcessPrintCommandMessage(PayPlazaPrinterCommandMessage printCommand)
        {
            lastCardName = printCommand.AppPreferredName;
            lastPaymentTransactionReference = printCommand.AuthorisationCode;
            terminalId = printCommand.TerminalId;
            signatureNeeded = printCommand.MerchantReceipt;

            string response = PrintResult();            

            // A third print command in one run overwrites Receipt2.
            if (Receipt1 == null)
                Receipt1 = printCommand.FormattedReceipt.Lines;
            else
                Receipt2 = printCommand.FormattedReceipt.Lines;

            if (string.IsNullOrEmpty(response))
                throw new ApplicationException("Unexpected PrintResult - empty");

            JObject msg = JObject.Parse(response);
            JProperty messageRecord = GetFirstObject(msg.Properties());

            if (messageRecord.Name != "printCompleteMessage")
            {
                throw new ApplicationException("Unexpected PrintResult -> received " + messageRecord.Name);
            }
            else
            {
                PrintCompleteMessage printResult = messageRecord.Value.ToObject<PrintCompleteMessage>();
                return printResult.nextAction;
            }
        }

        // Messaging to Payplaza

        public bool ConnectToPayPlaza()
        {
            // Counts reject replies; after the third, connecting gives up.
            int nbRejects = 0;

            while (true)
                try
                {
                    // Produces "connectRequestMessage":{"ecrId":"R1"}, which Post wraps in outer
                    // braces.
                    string request = Q+ "connectRequestMessage" + Q + ":{" + Q + "ecrId"+ Q + ":" + Q + ECRID + Q + "}";
                    string response = Post(request);

                    JObject msg = JObject.Parse(response);
                    JProperty messageRecord = GetFirstObject(msg.Properties());
                    if (messageRecord.Name == "connectCompleteMessage")
                    {
                        ConnectCompleteMessage completeMessage = messageRecord.Value.ToObject<ConnectCompleteMessage>();
                        PinpadIPAddress = completeMessage.terminalWakeUpIpAddress;
                        // The port is parsed before the result code is read, so a non-numeric port
                        // fails the connect through the catch even for a PRINT_RECEIPT reply.
                        PinpadPort = int.Parse(completeMessage.terminalWakeUpIpPort);

                        // The service has an unprinted receipt waiting; the caller reports
                        // NeedsReprint instead of starting a payment.
                        if (completeMessage.connectResultCode == "PRINT_RECEIPT")
                        {
                            TransactionResult = TransactionResults.NeedsReprint;
                            return false;
                        }

                        if (completeMessage.connectResultCode != "READY")
                        {
                            TransactionResult = TransactionResults.Failed;
                            return false;
                        }

                        TransactionResult = TransactionResults.Success;
                        return true;
                    }
                    else if (messageRecord.Name == "abortMessage")
                    {
                        break;
                    }
                    else if (messageRecord.Name == "rejectMessage")
                    {
                        // With rejects, attempts go 1, 2, 3: the first two wait one second and
                        // retry, and the third reaches 3 and stops with Failed.
                        nbRejects++;
                        if (nbRejects > 2)
                            break;

                        Thread.Sleep(1000);
                    }
                    else
                    {
                        // An unexpected message name is logged and the request is posted again,
                        // without a delay and without counting it.
                        DeviceLogger("Unexpected message received " + messageRecord.Name);
                    }

                }
                catch (Exception)
                {
                    // A failed post or parse ends the loop, and the code below marks the connect
                    // failed.
                    break;
                }

            TransactionResult = TransactionResults.Failed;
            return false;
        }

        /// <summary>
        /// Any type other than StartPayment is sent as REFUND. For a sale of 1999 cents on ticket
        /// 42 the body becomes
        /// {"transactionStartMessage":{"type":"PURCHASE","amount":{"units":1999,"currencyCode":"EUR"},"orderRef":"42"}}.
        /// </summary>
        public string Payment()
        {
            string purchaseType = (TransactionType == TransactionTypes.StartPayment ? "PURCHASE" : "REFUND");
            string request = $"{Q}transactionStartMessage{Q}:{{" +
                $"{Q}type{Q}:{Q}{purchaseType}{Q}," +
                $"{Q}amount{Q}:{{" + $"{Q}units{Q}:{TransactionAmount}," + $"{Q}currencyCode{Q}:{Q}EUR{Q}}}," +
                $"{Q}orderRef{Q}:{Q}{TicketNumber}{Q}}}";

            return Post(request);
        }

        /// <summary>
        /// Opens the reprint exchange; the replies that follow are handled by ReprintReceipt's
        /// loop.
        /// </summary>
        public string PrintRequestMessage()
        {
            string message = Q + "printRequestMessage" + Q + ":{" +
                    Q + "ecrId" + Q + ":" + Q + ECRID + Q + "}";
            return Post(message);
        }

        /// <summary>
        /// Sent after each print command and always reports SUCCESS; the service's reply to it is
        /// read by ProcessPrintCommandMessage.
        /// </summary>
        public string PrintResult()
        {
            string message = Q + "printResultMessage" + Q + ":{" +
                    Q + "ecrId" + Q + ":" + Q + ECRID + Q + "," +
                    Q + "resultCode" + Q + ":" + Q + "SUCCESS" + Q + "}";
            return Post(message);
        }

        /// <summary>
        /// Post errors are logged and swallowed, so the disconnect in finally blocks cannot replace
        /// the run's own result; it always returns true.
        /// </summary>
        public bool Disconnect()
        {
            string message = Q + "disconnectMessage" + Q + ":{" +
                Q + "ecrId" + Q + ":" + Q + ECRID + Q + "}";

            try
            {
                Post(message);
            }
            catch (Exception ex)
            {
                DeviceLogger("Disconnect failed " + ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Only a reachability check: the connection is opened and disposed at once, and nothing is
        /// sent. A refused or unresolvable address gives false.
        /// </summary>
        public bool ConnectToPinpad()
        {
            try 
            { 
                using (TcpClient tcpclient = new TcpClient(PinpadIPAddress, PinpadPort))
                { 
                    DeviceLogger("Connected TCP to the pinpad");
                }

                return true;
            }
            catch(Exception ex)
            {
                DeviceLogger("Connected TCP to the pinpad failed "+ex.Message);
            }
         
            return false;
        }

        /// <summary>
        /// Wraps DATA in braces and posts it as ASCII JSON, blocking until the reply body is read.
        /// The body is returned whatever the HTTP status. A new handler and client are created and
        /// disposed per call, and errors are logged and rethrown to the caller.
        /// </summary>
        public string Post(string DATA)
        {

            string URL = RelayURL + "?id=" + ECRID;
            DATA = "{"+DATA+"}";

            DeviceLogger("Sending request to payplaza "+DATA);

            try
            {
                using (var handler = new HttpClientHandler())
                {
                    using (var client = new HttpClient(handler))
                    {
                        var result = client.PostAsync(URL, new StringContent(DATA, Encoding.ASCII, "application/json")).ConfigureAwait(false).GetAwaiter().GetResult();
                        string resp = result.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        DeviceLogger("Received response from payplaza " + resp);
                        return resp;
                    }
                }
            }
            catch (WebException webException)
            {
                if (webException.Status == WebExceptionStatus.ProtocolError)
                {
                    DeviceLogger(string.Format("Web exception on payplaza WS {0}", webException.Status));
                }
                throw webException;
            }
            catch (Exception ex)
            {
                DeviceLogger("Application Exception in PayPlaza.Post " + ex.Message);
                throw ex;
            } 
        }

        /// <summary>
        /// Polls the relay with a blocking GET for the next message. Any error is logged and yields
        /// an empty string instead of an exception.
        /// </summary>
        public string GetNextResponse()
        {
            string URL = RelayURL + "?id=" + ECRID;
            try
            {
                using (var handler = new HttpClientHandler())
                {
                    using (var client = new HttpClient(handler))
                    {
                        using (var result = client.GetAsync(URL).GetAwaiter().GetResult())
                        {
                            string resp = result.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                            DeviceLogger("Received response " + resp);
                            return resp;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                DeviceLogger("Exception in GetNextResponse " + ex.Message);
            }
            
             return "";
        }

        #endregion

    }

    /// <summary>
    /// Shape of an abort message body; StartPayment and ConnectToPayPlaza react to the message name
    /// alone.
    /// </summary>
    internal class AbortMessage
    {
        public string ecrId { get; set; }
        public string reason { get; set; }
    }

    /// <summary>
    /// The wake-up port arrives as a string and is converted with int.Parse in ConnectToPayPlaza.
    /// </summary>
    internal class ConnectCompleteMessage
    {
        public string ecrId { get; set; }
        public string connectResultCode { get; set; }
        public string terminalWakeUpIpAddress { get; set; }
        public string terminalWakeUpIpPort { get; set; }
    }

    internal class TransactionUpdateMessage
    {
        public string ecrId { get; set; }
        public string status { get; set; }
        public string transactionId { get; set; }
    }

    /// <summary>
    /// Its nextAction decides whether the print and payment loops stop or keep polling.
    /// </summary>
    internal class PrintCompleteMessage
    {
        public string ecrId { get; set; }
        public string resultCode { get; set; }
        public string nextAction { get; set; }
    }

    /// <summary>
    /// resultCode sets the payment outcome and nextAction may end the exchange.
    /// </summary>
    internal class TransactionCompleteMessage
    {
        public string ecrId { get; set; }
        public string resultCode { get; set; }
        public string nextAction { get; set; }
        public string transactionId { get; set; }
    }

    /// <summary>
    /// JsonProperty maps the camelCase JSON names onto these properties. ProcessPrintCommandMessage
    /// reads AppPreferredName, AuthorisationCode, TerminalId, MerchantReceipt and FormattedReceipt.
    /// </summary>
    internal class PayPlazaPrinterCommandMessage
    {
        [JsonProperty("ecrId")]
        public string EcrId { get; set; }

        [JsonProperty("aidCard")]
        public string AidCard { get; set; }

        [JsonProperty("amount1")]
        public Amount1 Amount1 { get; set; }

        [JsonProperty("appPreferredName")]
        public string AppPreferredName { get; set; }

        [JsonProperty("authorisationCode")]
        public string AuthorisationCode { get; set; }

        [JsonProperty("authorisationResponseCode")]
        public string AuthorisationResponseCode { get; set; }

        [JsonProperty("cardSeqNo")]
        public string CardSeqNo { get; set; }

        [JsonProperty("cryptogram")]
        public string Cryptogram { get; set; }

        [JsonProperty("expDate")]
        public string ExpDate { get; set; }

        [JsonProperty("formattedReceipt")]
        public FormattedReceipt FormattedReceipt { get; set; }

        [JsonProperty("languagePref")]
        public string LanguagePref { get; set; }

        [JsonProperty("merchantId")]
        public string MerchantId { get; set; }

        [JsonProperty("merchantNameAndLocation")]
        public string MerchantNameAndLocation { get; set; }

        [JsonProperty("orderRef")]
        public string OrderRef { get; set; }

        [JsonProperty("panMasked")]
        public string PanMasked { get; set; }

        [JsonProperty("posEntryMode")]
        public string PosEntryMode { get; set; }

        [JsonProperty("processorName")]
        public string ProcessorName { get; set; }

        /// <summary>
        /// Bool properties stay false when the JSON omits them.
        /// </summary>
        [JsonProperty("receiptDuplicate")]
        public bool ReceiptDuplicate { get; set; }

        [JsonProperty("receiptFooter")]
        public string ReceiptFooter { get; set; }

        [JsonProperty("terminalId")]
        public string TerminalId { get; set; }

        /// <summary>
        /// Copied into signatureNeeded by ProcessPrintCommandMessage.
        /// </summary>
        [JsonProperty("merchantReceipt")]
        public bool MerchantReceipt { get; set; }

        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }

        [JsonProperty("transactionOptions")]
        public string TransactionOptions { get; set; }

        [JsonProperty("transactionSeq")]
        public string TransactionSeq { get; set; }

        [JsonProperty("transactionStatus")]
        public string TransactionStatus { get; set; }

        [JsonProperty("transactionSucceeded")]
        public bool TransactionSucceeded { get; set; }

        [JsonProperty("transactionTime")]
        public string TransactionTime { get; set; }

        [JsonProperty("transactionType")]
        public string TransactionType { get; set; }

        [JsonProperty("tvr")]
        public string Tvr { get; set; }
    }
    /// <summary>
    /// Amount block of a print command; units is a long count in the currency's minor unit.
    /// </summary>
    public class Amount1
    {
        [JsonProperty("currencyCode")]
        public string CurrencyCode { get; set; }

        [JsonProperty("currencyExp")]
        public string CurrencyExp { get; set; }

        [JsonProperty("displayString")]
        public string DisplayString { get; set; }

        [JsonProperty("units")]
        public long Units { get; set; }
    }

    /// <summary>
    /// A print command without formattedReceipt leaves this null, and reading Lines throws into the
    /// caller's catch.
    /// </summary>
    public class FormattedReceipt
    {
        [JsonProperty("lines")]
        public string[] Lines { get; set; }
    }
}
