/*
 * Base class for payment-terminal drivers. It holds the state of the last card transaction, raises
 * events for display text, printing, currency-conversion offers, chip insertion and pinpad state,
 * and stores a few values in one registry subkey under LocalMachine. The constructor loads the
 * last ticket, device id and last payment reference from that subkey. After that, the write
 * helpers keep the fields and the registry in step. The StartTransaction overloads, StartCommand
 * and CancelTransaction return Failed, and CommandSupported accepts only Sale, unless a subclass
 * overrides them. The public properties only expose fields that subclasses fill in while they run
 * a transaction.
 */
using Microsoft.Win32;
using System;

namespace Lantetec.Domain.Utils
{
    public abstract class EftDeviceBase : PosDevice
    {
        /// <summary>
        /// Receipt text of the last transaction. It is loaded from the registry at construction and
        /// written back only when a subclass calls WriteLastTicket.
        /// </summary>
        protected string lastTicket;
        protected string lastCardnumber;
        protected string lastExpiryDate;
        protected string lastCardName;
        [Obsolete("Use transaction reference instead")]
        protected string lastSTAN;
        protected decimal tipAmount;
        protected string approvalCode;
        protected int receiptCopies;
        protected string deviceId;
        protected EftResults lastResult;
        protected bool signatureNeeded;
        protected string lastResultMessage;
        protected bool signatureMerchant;
        protected bool requestIdentification;
        protected bool dccOffered;
        protected string dccCurrency;
        protected bool dccPaid;
        protected decimal dccRate;
        protected decimal dccAmount;
        /// <summary>
        /// Nullable so callers can tell "no amount reported yet" (null, as set in the constructor)
        /// from a real amount of zero.
        /// </summary>
        protected decimal? paidAmount;
        protected bool supportsReferral;
        protected bool supportsRefund;
        protected bool supportsCancellation;
        protected bool supportsCancellationLastPaymentOnly;
        protected string transactionReference;
        /// <summary>
        /// Kept in memory and in the registry together by SetLastPaymentTransactionReference, so it
        /// survives a restart through ReadLastPaymentTransactionReference.
        /// </summary>
        protected string lastPaymentTransactionReference;
        protected string cardHash;

        /// <summary>
        /// Both states start as NotSupported. They change only through PipadStateChanged and
        /// ChipInsertChanged, so a device that never calls those keeps reporting NotSupported.
        /// </summary>
        protected PinpadStates pinpadState = PinpadStates.NotSupported;
        protected ChipInsertStates chipcardInsertState = ChipInsertStates.NotSupported;
        protected string displayLine1;
        protected string displayLine2;
        protected EftTransactionStatusEnum eftTransactionStatus;
        /// <summary>
        /// Has no initializer, so it starts at the enum's first member, Unknown, until a subclass
        /// sets it.
        /// </summary>
        protected EftSignOnStatusList eftSignOnStatus;
        protected string terminalId;

        /// <summary>
        /// Every registry read and write in this class uses this one subkey under LocalMachine. The
        /// value names below are kept apart inside it.
        /// </summary>
        private const string SubKeyName = @"Software\Resolute";
        private const string KeyName = @"LastEftTicket";
        private const string KeyLastSeqNumber = @"EftLastSeqNumber";
        private const string KeyLastSaleSuccessful = @"LastSaleSuccessful";
        private const string KeyDeviceId = @"DeviceId";
        private const string LastPaymentRegId = @"LastPaymentReference";
        public virtual event EftDeviceMessageHandler EftMessageEvent;
        public virtual event EftDevicePrintHandler EftPrintEvent;
        public virtual event EftDeviceDccHandlerDelegate EftDeviceDccEvent;
        public virtual event EftDeviceChipInsertChangedDelegate EftDeviceChipInsertChangedEvent;
        public virtual event EftDevicePinpadStateChangedDelegate EftDevicePinpadStateChangedEvent;

        public decimal? PaidAmount => paidAmount;

        public virtual PinpadStates PinpadState
        {
            get { return pinpadState;  }
        }

        public virtual ChipInsertStates ChipInsertStatus 
        {
            get
            {
                return chipcardInsertState;
            }
        }

        public bool Claimed { get; set; }

        /// <summary>
        /// Outcome of a start request. The base implementations return Failed for every transaction
        /// they do not handle.
        /// </summary>
        public enum EftResults
        {
            Success,
            Failed,
            DeviceError
        }

        public enum EftSignOnStatusList
        {
            Unknown,
            SignedOn,
            SignedOff
        }

        public enum EftMessagesEnum
        {
            DisplayMessage,
            TransactionApproved,
            TransactionFailed,
            CustomersDisplay,
            DeviceError,
            DisplayCasherMessage,
            InputMessage,
            DccChoosen,
            DccNotChoosen,
            TransactionUnknown,
            PendingTransaction
        }

        /// <summary>
        /// Values are explicit, so the numbers stay fixed when members are added. Sale is the only
        /// command the base CommandSupported accepts.
        /// </summary>
        public enum EftCommands
        {
            SignOn = 1,
            SignOff = 2,
            Sale = 3,
            Refund = 4,
            ReprintLastTicket = 5,
            AbortTransaction = 6,
            ReprintLastTwoChipknipTickets = 7,
            CardPrefetch = 8,
            AbortCardPrefetch = 9,
            SendChipTransactions = 10,
            CancelLastTransaction = 11,
            CashAdvance = 12,
            Reservation = 13,
            CasherInput = 14,
            SaleAfterVoiceReferral = 15,

            ClearTotals = 100,
            Initialization = 101,
            Deinitialization = 102,

            Custom1 = 200,
            Custom2 = 201,
            Custom3 = 202,
            Custom4 = 203,
            Custom5 = 205
        }

        public enum EftTransactionStatusEnum
        {
            Idle,
            Working
        }

        /// <summary>
        /// Resets lastTicket to an empty string first, so a missing subkey, a missing value or any
        /// registry error leaves it empty rather than stale. All exceptions are swallowed.
        /// </summary>
        protected void ReadLastTicket()
        {
            RegistryKey rk = Registry.LocalMachine;
            lastTicket = "";
            try
            {
                rk = rk.OpenSubKey(SubKeyName);
                if (rk != null)
                {
                    lastTicket = (string)rk.GetValue(KeyName, "");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns 0 when the number cannot be read. If the subkey is absent, OpenSubKey returns
        /// null and the dereference throws. A missing value yields "" and int.Parse throws. Either
        /// exception is caught and logged, so it never reaches the caller.
        /// </summary>
        protected int ReadLastSequenceNumber()
        {
            RegistryKey rk = Registry.LocalMachine;
            try
            {
                rk = rk.OpenSubKey(SubKeyName);
                return int.Parse((string)rk.GetValue(KeyLastSeqNumber, ""));
            }
            catch (Exception e)
            {
                DeviceLogger($"Could not read from registry {SubKeyName} {e.Message}");
                return 0;
            }
        }

        /// <summary>
        /// Persisted as the string "1" or "0". Reads default to true when the subkey is missing,
        /// when the value is missing (default "1"), or when the read throws, so only an explicit
        /// "0" reports an incomplete transaction.
        /// </summary>
        public Boolean LastTransactionComplete
        {
            get
            {
                try
                {
                    RegistryKey rk = Registry.LocalMachine;
                    rk = rk.OpenSubKey(SubKeyName);
                    if (rk == null) return true;
                    string value = (string)rk.GetValue(KeyLastSaleSuccessful, "1");
                    DeviceLogger($"LastSuccessful get {value}");
                    return value == "1";
                }
                catch(Exception e)
                {
                    DeviceLogger($"LastTransactionComplete get, could not read from registry{e.Message}");
                    return true;
                }
            }
            set
            {
                try
                {
                    RegistryKey rk = Registry.LocalMachine;
                    // CreateSubKey opens the key or creates it, so the first write works on a
                    // machine that has no subkey yet. Write failures are only logged, and the
                    // stored flag stays as it was.
                    rk = rk.CreateSubKey(SubKeyName);
                    if (value)
                    {
                        rk.SetValue(KeyLastSaleSuccessful, "1");
                    }
                    else
                    {
                        rk.SetValue(KeyLastSaleSuccessful, "0");
                    }
                }
                catch (Exception e)
                {
                    DeviceLogger($"LastTransactionComplete (set), cannot write to registry {e.Message}");
                }
            }
        }

        /// <summary>
        /// Stores the number as a decimal string, which is what ReadLastSequenceNumber parses back.
        /// Any failure is swallowed silently.
        /// </summary>
        protected void WriteLastSequenceNumber(int Number)
        {
            RegistryKey rk = Registry.LocalMachine;
            try
            {
                rk = rk.CreateSubKey(SubKeyName);
                rk.SetValue(KeyLastSeqNumber, Number.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// The registry reads run in the base constructor. Persisted ticket, device id and last
        /// payment reference are therefore already in the fields before a derived constructor body
        /// runs.
        /// </summary>
        public EftDeviceBase()
        {
            EftMessageEvent = null;
            EftPrintEvent = null;
            EftDeviceDccEvent = null;
            EftDeviceChipInsertChangedEvent = null;
            EftDevicePinpadStateChangedEvent = null;

            lastCardnumber = "";
            lastExpiryDate = "";
            lastCardName = "";
            terminalId = string.Empty;
            paidAmount = null;
            tipAmount = 0;
            eftTransactionStatus = EftTransactionStatusEnum.Idle;
            ReadLastTicket();
            ReadDeviceId();
            ReadLastPaymentTransactionReference();
            Claimed = false;
        }

        /// <summary>
        /// Only DisplayMessage updates the cached display lines behind GetDisplayLine1/2. Every
        /// message type is still forwarded to subscribers, with this device as sender.
        /// </summary>
        protected void MessageEvent(EftMessagesEnum msg, string Line1, string Line2)
        {
            if (msg == EftMessagesEnum.DisplayMessage)
            {
                displayLine1 = Line1;
                displayLine2 = Line2;
            }
            if (EftMessageEvent != null)
            {
                EftMessageEvent(this, msg, Line1, Line2);
            }
        }

        /// <summary>
        /// Forwards the conversion offer to subscribers. It does not touch the dcc fields, so
        /// subclasses must set dccOffered, dccRate and the rest themselves.
        /// </summary>
        protected void DccEvent(string dccCurrencyISO, decimal dccExRate, decimal dccEuroAmount, decimal dccValutaAmount)
        {
            if (EftDeviceDccEvent != null)
            {
                EftDeviceDccEvent(dccCurrencyISO, dccExRate, dccEuroAmount, dccValutaAmount);
            }
        }

        /// <summary>
        /// Updates the cached state before raising the event, so a handler that reads
        /// ChipInsertStatus sees the new value.
        /// </summary>
        protected void ChipInsertChanged(ChipInsertStates chipState)
        {
            chipcardInsertState = chipState;
            if(EftDeviceChipInsertChangedEvent != null)
            {
                EftDeviceChipInsertChangedEvent(chipState);
            }
        }

        /// <summary>
        /// As with the chip state, the field is set first, so handlers reading PinpadState get the
        /// new state. The message and allowCancel are passed through without being stored.
        /// </summary>
        protected void PipadStateChanged(PinpadStates pinpadState , string message , bool allowCancel)
        {
            this.pinpadState = pinpadState;
            if(EftDevicePinpadStateChangedEvent != null)
            {
                EftDevicePinpadStateChangedEvent(pinpadState, message, allowCancel);
            }
        }

        protected void PrintEvent(string Data, bool PrintDouble)
        {
            if (EftPrintEvent != null)
            {
                EftPrintEvent(this, Data, PrintDouble);
            }
        }

        /// <summary>
        /// Counterpart of ReadLastTicket. It persists whatever lastTicket holds now, and errors are
        /// swallowed.
        /// </summary>
        protected void WriteLastTicket()
        {
            RegistryKey rk = Registry.LocalMachine;
            try
            {
                rk = rk.CreateSubKey(SubKeyName);
                rk.SetValue(KeyName, lastTicket);
            }
            catch
            {
            }
        }

        public virtual string GetLastTicket
        {
            get { return lastTicket; }
        }

        public virtual string GetDisplayLine1
        {
            get { return displayLine1; }
        }

        public virtual string GetDisplayLine2
        {
            get { return displayLine2; }
        }

        public EftTransactionStatusEnum TransactionStatus
        {
            get { return eftTransactionStatus; }
        }

        public bool DccOffered
        {
            get { return dccOffered; }
        }

        public String DccCurrency
        {
            get { return dccCurrency; }
        }

        public decimal DccAmount
        {
            get { return dccAmount; }
        }

        public bool DccPaid
        {
            get { return dccPaid; }
        }

        public decimal DccRate
        {
            get { return dccRate; }
        }

        public bool SupportsReferral
        {
            get { return supportsReferral; }
        }

        public bool SupportsRefund
        {
            get { return supportsRefund; }
        }

        public bool SupportsCancellation
        {
            get { return supportsCancellation; }
        }

        public bool SupportsCancellationLastPaymentOnly
        {
            get { return supportsCancellationLastPaymentOnly; }
        }

        public string CardHash { get { return cardHash;  } }
        public string TransactionReference { get { return transactionReference; } }

        public string TerminalId
        {
            get { return terminalId; }
        }

        /// <summary>
        /// The field is assigned before the registry write, so the in-memory value is kept even if
        /// persisting throws. That error is swallowed.
        /// </summary>
        protected void SetLastPaymentTransactionReference(string Reference)
        {
            lastPaymentTransactionReference = Reference;
            try
            {
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(SubKeyName);
                rk.SetValue(LastPaymentRegId, Reference);
                rk.Close();
            }
            catch
            {

            }
        }

        public string LastPaymentTransactionReference { get { return lastPaymentTransactionReference; } }

        /// <summary>
        /// Opens the key with CreateSubKey, so the subkey exists after this call. A missing value
        /// leaves the reference null through the null-conditional chain.
        /// </summary>
        protected void ReadLastPaymentTransactionReference()
        {
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(SubKeyName))
                {
                    lastPaymentTransactionReference = rk?.GetValue(LastPaymentRegId)?.ToString();
                }
            }
            catch
            {
                DeviceLogger("Could not create a key in the registry");
            }
        }

        /// <summary>
        /// Subclasses override this to advertise further commands. The base accepts only Sale.
        /// </summary>
        public virtual bool CommandSupported(EftCommands command)
        {
            if (command == EftCommands.Sale)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs a command that has no amount by calling the five-argument StartTransaction with
        /// amount, casher id and ticket id all zero. The result depends entirely on the subclass
        /// override.
        /// </summary>
        public virtual EftResults StartCommand(EftCommands command, string transactionIdentifier)
        {
            return StartTransaction(command, 0.0, 0, 0, transactionIdentifier);
        }

        /// <summary>
        /// This track-data overload does not forward to the others, so a subclass taking track data
        /// must override it directly.
        /// </summary>
        public virtual EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string Track1Data, string Track2Data, string transactionIdentifier)
        {
            return EftResults.Failed;
        }

        public virtual EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string transactionIdentifier)
        {
            return EftResults.Failed;
        }

        /// <summary>
        /// Drops OptionalData and forwards the rest. Subclasses that only override the
        /// five-argument overload handle this call too.
        /// </summary>
        public virtual EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string OptionalData, string transactionIdentifier)
        {
            return StartTransaction(command, Amount, CasherId, TicketId, transactionIdentifier);
        }

        public virtual EftResults CancelTransaction(string transactionRef)
        {
            return EftResults.Failed;
        }

        public virtual int ReceiptCopies
        {
            get { return receiptCopies; }
        }

        public virtual string LastCardnumber
        {
            get { return lastCardnumber; }
        }

        public virtual string LastExpiryDate
        {
            get { return lastExpiryDate; }
        }

        public virtual string LastCardName
        {
            get { return lastCardName; }
        }

        public virtual bool SignatureNeeded
        {
            get { return signatureNeeded; }
        }

        public virtual EftSignOnStatusList SignOnStatus
        {
            get { return eftSignOnStatus; }
        }

        public virtual bool SignatureMerchant
        {
            get { return signatureMerchant; }
        }

        public virtual bool RequestIdentification
        {
            get { return requestIdentification; }
        }

        /// <summary>
        /// Capability defaults: abort is reported as possible, while track data and transaction
        /// cancellation are reported as not supported until a subclass overrides them.
        /// </summary>
        public virtual bool CanAbort
        {
            get { return true; }
        }

        public virtual bool AcceptsTrackdata
        {
            get { return false; }
        }

        public virtual bool NeedsTrackdata
        {
            get { return false; }
        }

        public virtual bool CanCancelTranscation
        {
            get { return false; }
        }

        public virtual string ApprovalCode
        {
            get { return approvalCode; }
        }

        /// <summary>
        /// Like SetLastPaymentTransactionReference, this keeps the new id in memory even if the
        /// registry write fails silently.
        /// </summary>
        protected void SetDeviceId(string NewDeviceId)
        {
            deviceId = NewDeviceId;
            try
            {
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(SubKeyName);
                rk.SetValue(KeyDeviceId, NewDeviceId);
                rk.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// GetValue returns null for a missing value, which leaves deviceId null. A stored value
        /// that is not a string makes the cast throw, and that exception is swallowed.
        /// </summary>
        protected void ReadDeviceId()
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine;
                rk = rk.CreateSubKey(SubKeyName);
                deviceId = (string)rk.GetValue(KeyDeviceId);
                rk.Close();
            }
            catch
            {
            }
        }

        public virtual string DeviceId
        {
            get { return deviceId; }
        }

        public decimal TipAmount { get { return tipAmount; } }
    }
}
