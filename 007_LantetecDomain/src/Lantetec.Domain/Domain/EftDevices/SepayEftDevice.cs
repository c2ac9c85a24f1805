/*
 * Drives a payment terminal through a SOAP web service: the POS calls StartTransaction, which
 * records the command, amount and reference in shared fields and signals a background thread. That
 * thread runs HandleTransaction, which starts the payment and polls its status once a second until
 * the status is final, then reports the outcome through MessageEvent. Every request is signed by
 * joining its fields with semicolons and signing the ASCII bytes with RSA/SHA-256. OpenDevice must
 * run first, because it builds the service client, the signal event and the worker thread. A
 * separate class at the end holds the per-connection buffers and the async send and receive calls
 * for a socket.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Alvono.Mobile.POS.EftDevices.Sepay;
using Newtonsoft.Json.Linq;
using Lantetec.Domain.Utils;
using System.ServiceModel;

namespace Lantetec.Domain.EftDevices
{
    public class SepayEftDevice : EftDeviceBase
    {
        /// <summary>
        /// Built in OpenDevice from the endpoint parameter, so it is null until then; CloseDevice
        /// aborts it.
        /// </summary>
        private SEPAYWirelessECRSoapClient _serviceClient;

        private string _login = "ecr-login@merchant.example";
        /// <summary>
        /// Can also be filled by StartTransaction's OptionalData, but only while it is still empty.
        /// </summary>
        private string _sid = "";

        /// <summary>
        /// Written with the current reference at the start of every payment or cancel request.
        /// </summary>
        private string _lastTransactionReference = "";
        /// <summary>
        /// Holds the XML RSA key that GetSignature loads on every call: the fourth OpenDevice
        /// parameter if given, otherwise the built-in constant.
        /// </summary>
        private string _privateKey;

        private const string PrivateKey =
            "<RSAKeyValue>" +
            "<Modulus>MODULUS_PLACEHOLDER</Modulus>" +
           "<Exponent>AQAB</Exponent>" +
           "<P>P_PLACEHOLDER</P>" +
           "<Q>Q_PLACEHOLDER</Q>" +
           "<DP>DP_PLACEHOLDER</DP>" +
           "<DQ>DQ_PLACEHOLDER</DQ>" +
           "<InverseQ>INVERSEQ_PLACEHOLDER</InverseQ>" +
           "<D>D_PLACEHOLDER</D>" +
           "</RSAKeyValue>";

        public override bool CanCancelTranscation
        {
            get
            {
                return true;
            }
        }

        public SepayEftDevice()
        {
        }

        private enum TransactionResults
        {
            Success,
            Failed,
            NeedsReprint,
            AnotherPending
        }

        private enum TransactionTypes
        {
            StartPayment,
            StartRefund,
            ReprintReceipt,
            Quit,
            Cancel
        }

        /// <summary>
        /// False while the worker waits on the event and true while it handles a request.
        /// </summary>
        private bool TransactionInProgress;
        private Thread _transactionThread;
        /// <summary>
        /// Auto-reset, so each Set releases the worker for exactly one loop pass, then the event
        /// closes again.
        /// </summary>
        private AutoResetEvent _startTransactionEvent;

        private TransactionResults _transactionResult;
        private TransactionTypes _transactionType;

        /// <summary>
        /// The two display lines sent with the final message; each request clears them first.
        /// </summary>
        private string _line1 = string.Empty;
        private string _line2 = string.Empty;

        private long _ticketNumber;
        private decimal _transactionAmount;
        /// <summary>
        /// The reference is signed into every start, status and cancel request, so it must not
        /// change while a request is being handled.
        /// </summary>
        private string _transactionRef;

        public override void CloseDevice() {
            _serviceClient.Abort();
        }

        /// <summary>
        /// Parameters is split on '|' as sid|login|endpoint|key; the endpoint and key are optional.
        /// For example "S1|L1" uses the default endpoint and the built-in key.
        /// </summary>
        public  override PosDevice.DeviceError OpenDevice(string DeviceName, string LogicalName, string Parameters)
        {
            try
            {

                var splitted = Parameters.Split('|');
                var endpoint = splitted.Length > 2 ? splitted[2].Trim() : "https://services.sepay.nl/SepayWECR/wecr.asmx";
                _privateKey = splitted.Length > 3 ? splitted[3].Trim() : PrivateKey;
                // A plain "http:" endpoint gets an unencrypted binding; any other endpoint gets
                // the HTTPS binding.
                _serviceClient = new SEPAYWirelessECRSoapClient(endpoint.StartsWith("http:") ? new BasicHttpBinding() : new BasicHttpsBinding(), new EndpointAddress(endpoint));
                isDeviceOpen = true;

                // This check runs after the client is created and isDeviceOpen is set, so a short
                // parameter string still leaves those in place while the method returns Error.
                if (splitted.Length < 2)
                {
                    DeviceLogger("Some of parameters is missing!");
                    deviceStatus = PosDevice.DeviceStatus.Disconnected;
                    return PosDevice.DeviceError.Error;
                }

                _sid = splitted[0].Trim();
                _login = splitted[1].Trim();

            }
            catch (Exception e)
            {
                DeviceLogger("Could not load or create certificate, message " + e.Message);
                deviceStatus = PosDevice.DeviceStatus.Disconnected;
                return PosDevice.DeviceError.Error;
            }

            // These are created only on the success path, so a failed open never starts a worker
            // thread.
            _startTransactionEvent = new AutoResetEvent(false);
            // A background thread, so it does not keep the process alive on shutdown.
            _transactionThread = new Thread(TransactionThreadHandler) //We are using TransactionThreadHandler function as our new thread
            { Name= "Sepay thread", IsBackground = true, Priority= ThreadPriority.Normal };
            _transactionThread.Start();

            return PosDevice.DeviceError.Success;
        }

        /// <summary>
        /// Loops forever, handling one request per signal. Only Quit ends the loop. An exception,
        /// including one thrown by the service client, is logged and reported as TransactionFailed,
        /// and the loop keeps waiting.
        /// </summary>
        private void TransactionThreadHandler()
        {
            while (true)
            {
                try
                {
                    TransactionInProgress = false;
                    _startTransactionEvent.WaitOne();
                    DeviceLogger($"Sepay thread started for {_transactionType}");
                    TransactionInProgress = true;
                    if (_transactionType == TransactionTypes.Quit)
                    {
                        break;
                    }

                    // ReprintReceipt gets through the switch in StartTransaction, but it is not
                    // dispatched here, so that signal only logs.
                    if (_transactionType == TransactionTypes.StartPayment ||
                        _transactionType == TransactionTypes.StartRefund||
                        _transactionType==TransactionTypes.Cancel)
                    {
                        HandleTransaction();
                    }
                }
                catch (Exception e)
                {
                    DeviceLogger("Exception in Sepay Transaction Thread " + e.Message);
                    MessageEvent(EftMessagesEnum.TransactionFailed, string.Empty, string.Empty);
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. After the request it maps _transactionResult to one message.
        /// A cancel sent through the thread leaves the result Failed, so it reports
        /// TransactionFailed with empty lines.
        /// </summary>
        private void HandleTransaction()
        {
            if (_transactionType == TransactionTypes.StartPayment ||
                _transactionType == TransactionTypes.StartRefund)
            {
                StartPayment();
                
            }
            else if (_transactionType == TransactionTypes.Cancel)
            {
                CancelPayment();
            }

            if (_transactionResult == TransactionResults.NeedsReprint)
            {
                MessageEvent(EftMessagesEnum.DisplayCasherMessage, "LAATSTE BON NIET GEPRINT", "HERPRINT BON");
                MessageEvent(EftMessagesEnum.TransactionFailed, string.Empty, string.Empty);
            }
            else if (_transactionResult ==TransactionResults.AnotherPending)
            {
                MessageEvent(EftMessagesEnum.PendingTransaction, _line1, _line2);
            }
            else
            {
                MessageEvent((_transactionResult == TransactionResults.Success ? EftMessagesEnum.TransactionApproved : EftMessagesEnum.TransactionFailed), _line1, _line2);
            }
        }

        /// <summary>
        /// Passes the current _sid as OptionalData, so the session id stays as it is.
        /// </summary>
        public override EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string transactionIdentifier) {
            return StartTransaction(command, Amount, CasherId, TicketId, _sid, transactionIdentifier);
        }

        /// <summary>
        /// Success here only means the request was queued for the worker; the approval or failure
        /// arrives later through MessageEvent. The fields must be set before the event is
        /// signalled, because the worker reads them as soon as it wakes.
        /// </summary>
        public override EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string OptionalData, string transactionIdentifier)
        {
            try
            {
                signatureNeeded = false;
                _transactionRef = transactionIdentifier;
                DeviceLogger($"Sepay start transaction {command}");
                if (!isDeviceOpen)
                {
                    return EftResults.Failed;
                }
                if (string.IsNullOrEmpty(_sid))
                {
                    _sid = OptionalData;
                }


                // Refund and Sale both end up in StartPayment. Sign-on, sign-off, abort and
                // unknown commands fail at once without waking the worker.
                switch (command)
                {
                    case EftCommands.SignOn:
                    case EftCommands.SignOff:
                    case EftCommands.AbortTransaction:
                    case EftCommands.AbortCardPrefetch:
                        return EftResults.Failed;
                    case EftCommands.Refund:
                        _transactionType = TransactionTypes.StartRefund;
                        break;
                    case EftCommands.ReprintLastTicket:
                        _transactionType = TransactionTypes.ReprintReceipt;
                        break;
                    case EftCommands.Sale:
                        _transactionType = TransactionTypes.StartPayment;
                        break;
                    default:
                        return EftResults.Failed;
                }

                _ticketNumber = TicketId;
                // A double-to-decimal conversion; the decimal value is both sent to the service
                // and formatted into the signed string.
                _transactionAmount = (decimal)Amount;
                _startTransactionEvent.Set();

                return EftResults.Success;

            }
            catch (Exception ex)
            {
                DeviceLogger("Transaction error! Message: " + ex.Message);
                return EftResults.Failed;
            }
        }

        /// <summary>
        /// Track data is ignored; only the common fields are forwarded.
        /// </summary>
        public override EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string Track1Data, string Track2Data,string transactionIdentifier)
        {
            return StartTransaction(command, Amount, CasherId, TicketId, transactionIdentifier);
        }

        /// <summary>
        /// Sends the cancel on the caller's thread instead of through the worker. It returns
        /// Success whether or not the service accepted the cancel; the result of CancelPayment is
        /// only logged. An empty reference keeps the one from the last StartTransaction.
        /// </summary>
        public override EftResults CancelTransaction(string transactionRef)
        {
            DeviceLogger("Sepay cancel transaction");
            if (!isDeviceOpen)
            {
                return EftResults.Failed;
            }
            _transactionType = TransactionTypes.Cancel;
           
            if(!string.IsNullOrEmpty(transactionRef))
                _transactionRef = transactionRef;
            CancelPayment();
            return EftResults.Success;
        }

        /// <summary>
        /// Returns true only on final status 0. If the start request fails, it returns at once with
        /// empty lines and no message sent from here; HandleTransaction reports the Failed result.
        /// </summary>
        public bool StartPayment()
        {
            _transactionResult = TransactionResults.Failed;
            _line1 = string.Empty;
            _line2 = string.Empty;

            // Invariant grouping with two decimals, for example 1234.5 becomes "1,234.50", so the
            // signed data reads "0;1;login;sid;ref;;1,234.50" (the receipt field is empty).
            string transactionAmount = _transactionAmount.ToString("#,##0.00", CultureInfo.InvariantCulture);
            _lastTransactionReference = _transactionRef;

            //--------sign the request----------
            string data = CombineFields("0", "1", _login, _sid, _transactionRef, "", transactionAmount);
            //"type;apiVersion;login;sid;transactionref;receiptno;amount"
            byte[] signature = GetSignature(data);

            //--------start the transaction---
            var result = _serviceClient.StartTransaction(0, "1", _login,
                                                         _sid,
                                                         _transactionRef,
                                                         "",
                                                         _transactionAmount,
                                                         signature);
            int transactionRequestResult = -1;
            // A non-numeric or null status leaves the value at 0 after a failed TryParse, so it
            // counts as a successful start.
            int.TryParse(result.status, out transactionRequestResult);
            if (transactionRequestResult != 0)
            {
                DeviceLogger("Transaction error! statusCode: " + result.status + "; message: " + result.message);
                _transactionResult = TransactionResults.Failed;
                return false;
            }

            //----------poll for state-----------
            bool finished = false;
            // Each pass signs and sends a fresh status request. Statuses 15 and 17 keep polling,
            // with only the pin pad flag differing; any other status ends the loop.
            while (!finished)
            {
                // sign the request
                data = CombineFields("0", "1", _login, _sid, _transactionRef);
                //"type;apiVersion;login;sid;transactionref"
                signature = GetSignature(data);

                //execute the status request
                var transactionStatusResult = _serviceClient.GetTransactionStatus(0, "1", _login,
                                                                                  _sid,
                                                                                  _transactionRef,
                                                                                  signature);
                transactionRequestResult = -1;
                // As with the start request, an unparseable status gives 0 and so ends polling as
                // Success.
                int.TryParse(transactionStatusResult.status, out transactionRequestResult);
                DeviceLogger("Transaction state checked: statusCode: " + transactionStatusResult.status + "; message: " + transactionStatusResult.message);
                switch (transactionRequestResult)
                {
                    case 15:
                        // show on the pin pad: Transaction in progress
                        PipadStateChanged(PinpadStates.InProgress, "Transaction in progress", true);
                        break;
                    case 17:
                        PipadStateChanged(PinpadStates.InProgress, "Transaction in progress", false);
                        break;
                    default:
                        finished = true;
                        if (transactionRequestResult == 0)
                        {
                            _transactionResult = TransactionResults.Success;
                        }
                        else if (transactionRequestResult == 14)
                        {
                            _transactionResult = TransactionResults.Failed;
                            _line1 = "(Sepay canceled)";
                            DeviceLogger("Sepay transaction canceled. transactionResult: " + transactionStatusResult.transactionresult + "; transactionError: " + transactionStatusResult.transactionerror);
                        }
                        else if (transactionRequestResult == 11)
                        {
                            _transactionResult = TransactionResults.AnotherPending;
                            // For status 11 the first display line carries the reference the
                            // service returns, which HandleTransaction passes on with the
                            // PendingTransaction message.
                            _line1 = transactionStatusResult.transactionref;
                            DeviceLogger("There is already a pending transaction. transactionResult: " + transactionStatusResult.transactionresult + "; transactionError: " + transactionStatusResult.transactionerror);
                        }
                        else
                        {
                            _transactionResult = TransactionResults.Failed;
                            _line1 = "(Sepay " + transactionStatusResult.transactionresult + ")";
                            DeviceLogger("Sepay transaction failed. transactionResult: " + transactionStatusResult.transactionresult + "; transactionError: " + transactionStatusResult.transactionerror);
                        }
                        break;
                }
                // The sleep also runs after the final status, so the outcome is reported about one
                // second after it is known.
                Thread.Sleep(1000); //wait 1 second before checking status again
            }
            return _transactionResult == TransactionResults.Success;
        }

        /// <summary>
        /// Catches every exception and returns false, unlike StartPayment. It resets
        /// _transactionResult to Failed and never raises it, which is why a cancel always ends as a
        /// failed transaction.
        /// </summary>
        public bool CancelPayment()
        {
            try
            {
                _transactionResult = SepayEftDevice.TransactionResults.Failed;
                _line1 = string.Empty;
                _line2 = string.Empty;

                _lastTransactionReference = _transactionRef;

                //----------sign the request----------
                string data = CombineFields("0",  "1",  _login,  _sid,  _transactionRef);
                //"type;apiVersion;login;sid;transactionref"
                byte[] signature = GetSignature(data);

                //--------execute the cancel request----------
                var result = _serviceClient.CancelTransaction(0, "1", _login, _sid, _transactionRef, signature);
                int cancelTransactionResult = -1;
                int.TryParse(result.status, out cancelTransactionResult);
                if (cancelTransactionResult == 0)
                {
                    DeviceLogger("Sepay cancel successed. status: " + result.status);
                }
                else
                {
                    DeviceLogger("Sepay cancel transaction failed. status: " + result.status);
                }
                return (cancelTransactionResult == 0);
            }
            catch (Exception ex)
            {
                DeviceLogger("Sepay cancel transaction failed. exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// An empty field leaves two semicolons side by side, which keeps the field positions fixed
        /// in the signed string.
        /// </summary>
        private string CombineFields(params string[] fields)
        {
            return string.Join(";", fields);
        }

        /// <summary>
        /// A new provider is created and loaded from the XML key on each call; the signature is
        /// PKCS#1 v1.5 over a SHA-256 hash of the ASCII bytes.
        /// </summary>
        private byte[] GetSignature(string data)
        {
            byte[] bytesToSign = Encoding.ASCII.GetBytes(data);

            using (RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider())
            {
                rsaCryptoServiceProvider.FromXmlString(_privateKey);
                bytesToSign = rsaCryptoServiceProvider.SignData(bytesToSign, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                return bytesToSign;
            }
        }
    }

    /// <summary>
    /// Holds the buffers and progress counters for one socket connection. The instance is passed as
    /// the async state object, so callbacks can get the socket back through Sock.
    /// </summary>
    public class SocketConnectionstate
    {
        private Socket Socket;
        public string type;
        public string outgoingstring;
        public bool LengthReceived;
        public int MessageLengthToReceive;
        public int MessageLengthReceived;

        /// <summary>
        /// Each BeginReceive fills at most 4096 bytes; the 4-byte buffer and the length fields
        /// start empty and zero on construction.
        /// </summary>
        public byte[] bytebuffer = new byte[4096];
        public byte[] bytebufferforlength = new byte[4];
        public StringBuilder incomingstring = new StringBuilder();

        public SocketConnectionstate(Socket sock, string mytype)
        {
            type = mytype;
            Socket = sock;
            outgoingstring = "";
            LengthReceived = false;
            MessageLengthToReceive = 0;
            MessageLengthReceived = 0;
        }

        public Socket Sock
        {
            get
            {
                return Socket;
            }
        }

        /// <summary>
        /// Starts one async receive into bytebuffer, with SocketConnector.OnRecievedData as the
        /// callback. Only one receive is queued per call, so it has to be called again for each
        /// further read. Failures are logged and not rethrown.
        /// </summary>
        public void SetupRecieveCallback(SocketConnector client)
        {
            try
            {
                PosDevice.DeviceLoggerStatic(string.Format("  SocketConnectionState:{0} : SetupRecieveCallback.", type));

                System.AsyncCallback recieveData = new AsyncCallback(client.OnRecievedData);
                Socket.BeginReceive(bytebuffer, 0, bytebuffer.Length, SocketFlags.None, recieveData, this);
            }
            catch (SocketException se)
            {
                PosDevice.DeviceLoggerStatic(string.Format("  SocketConnectionState:{0} : SetupRecieveCallback socketexception '{1}'.", type, se.Message));
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic(string.Format("  SocketConnectionState:{0} : SetupRecieveCallback exception '{1}'.", type, e.Message));
            }
        }

        public void Disconnect()
        {
            try
            {
                PosDevice.DeviceLoggerStatic(String.Format("  SocketConnectionState:type='{0}' : About to disconnect.", type));
                // A socket that is null or already disconnected is not closed here; exceptions are
                // logged and swallowed.
                if (Socket != null && Socket.Connected)
                {
                    PosDevice.DeviceLoggerStatic(String.Format("  SocketConnectionState:type='{0}' : Disconnect.", type));
                    Socket.Shutdown(SocketShutdown.Both);
                    Socket.Close();
                }
            }
            catch (SocketException se)
            {
                PosDevice.DeviceLoggerStatic(string.Format("  SocketConnectionState:type='{0}' : Disconnect socketexception '{1}'.", type, se.Message));
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic(string.Format("  SocketConnectionState:type='{0}' : Disconnect exception '{1}'.", type, e.Message));
            }
        }

        /// <summary>
        /// True only means BeginSend was queued; delivery is confirmed in OnEndSendCallback, which
        /// receives this instance as its state. A null array throws inside the try and returns
        /// false.
        /// </summary>
        public bool SendAsync(byte[] BytesToSend, System.AsyncCallback OnEndSendCallback)
        {
            try
            {
                PosDevice.DeviceLoggerStatic(string.Format("  SocketConnectionState:" + type + " :SendAsync, sending {0} bytes.", BytesToSend.Length));
                Sock.BeginSend(BytesToSend, 0, BytesToSend.Length, SocketFlags.None, OnEndSendCallback, this);
                return true;
            }
            catch (SocketException se)
            {
                PosDevice.DeviceLoggerStatic(string.Format("  SocketConnectionState:{0} : SendAsync socketexception '{1}'.", type, se.Message));
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic(string.Format("  SocketConnectionState:{0} : SendAsync exception '{1}'.", type, e.Message));
            }

            return false;
        }
    }
}
