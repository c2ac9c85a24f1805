/*
 * Drives a payment terminal engine over TCP using XML messages. OpenDevice must run first: it
 * reads key=value parameters, creates the outgoing, abort and incoming connections, wires their
 * callbacks into this device and starts the local listener. StartTransaction builds a request,
 * sends it once the outgoing connection connects, and starts a message timer. Results arrive as
 * the reply on that connection, or as display, print and input requests that the engine pushes to
 * the listener; each of these restarts the timer. Approval, failure, connection timeout and
 * message timeout all set the status back to Idle and close the outgoing connection. Both
 * directions frame the XML with a four-byte big-endian length.
 */
using System;
using System.Web;
using System.Text;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using Lantetec.Domain.Utils;
using Alvono.Base;
using System.Timers;

namespace Lantetec.Domain.EftDevices
{
	/// <summary>
	/// Callbacks copy per-transaction results (card name, approval code, receipt copies, signature
	/// flags) into base-class fields before raising EftMessageEvent or EftPrintEvent, so
	/// subscribers can read them inside their handlers.
	/// </summary>
	public class EftDevice: EftDeviceBase
	{
		public string WorkstationID;
		public string Currency;
		/// <summary>
		/// Set by OnInputmessageCallback. StartTransaction accepts CasherInput only while this is
		/// true; ClearState and an approval clear it.
		/// </summary>
		private bool InInputMessage = false;
		/// <summary>
		/// Request ID and device target of the pending input request. The CasherInput response
		/// echoes them back, so ClearState must not run for that command.
		/// </summary>
		private string InputRequestRequestID;
		private string InputRequestDeviceTarget;
		private string InputRequestType;
		private bool InRepeatLastMessage = false;
		private bool InAbortTransaction = false;
		/// <summary>
		/// Last command passed to StartTransaction; the approval handler uses it to copy a tip
		/// amount only for Sale.
		/// </summary>
		private EftCommands CurrentExecutingCommand;
		/// <summary>
		/// The outgoing connection carries normal requests. The abort connection is separate, so an
		/// abort can go out while the outgoing connection still holds the pending request. The
		/// incoming connection is a listener the engine connects to.
		/// </summary>
		private CCVPosOutgoing CCVPosOutgoingConnection;
		private CCVPosOutgoing CCVPosAbortConnection;
		private CCVPosIncoming CCVPosIncomingConnection;
		/// <summary>
		/// Static, so these values are shared by every instance in the process; once OpenDevice
		/// clears OldPosApp it stays false.
		/// </summary>
		public static Boolean Tracing = false;
		public static Boolean OldPosApp = true;
		/// <summary>
		/// Milliseconds of silence from the engine before a running transaction is abandoned; the
		/// default of 50000 is 50 seconds. OpenDevice may override it.
		/// </summary>
		private int MessageTimeout = 50000;
		private System.Timers.Timer TimerMessageTimeout;

		public override event EftDeviceMessageHandler EftMessageEvent;
		public override event EftDevicePrintHandler EftPrintEvent;

		/// <summary>
		/// Signatures of the events the nested connection classes raise back into EftDevice;
		/// OpenDevice subscribes the matching On...Callback methods.
		/// </summary>
		public delegate void CCVPosIncomingConnectionTimeoutCallback();
		public delegate void CCVPosIncomingDisplaymessageCallback(string DisplayMessage1, string DisplayMessage2);
		public delegate void CCVPosIncomingInputmessageCallback(string RequestID, string RequestType, string InDeviceTarget, string InCommandType, string MinLength, string MaxLength, string TimeOut);
		public delegate void CCVPosIncomingPrintmessageCallback(string PrintMessage);
		public delegate void CCVPosIncomingTransactionapprovedmessageCallback(string Message1, string Message2);
		public delegate void CCVPosIncomingTransactionfailedmessageCallback(string Message1);
		public delegate void CCVPosOutgoingAbortFailedCallback();
		public delegate void CCVPosOutgoingAbortSuccessfulCallback();
		public delegate void CCVPosOutgoingConnectionTimeoutCallback();

		/// <summary>
		/// Creates the message timer with the default interval and hooks its Elapsed handler, but
		/// does not start it; StartTransaction starts it.
		/// </summary>
		public EftDevice(): base()
		{
			this.lastTicket = "";
			this.eftTransactionStatus = EftTransactionStatusEnum.Idle;

			this.TimerMessageTimeout = new System.Timers.Timer(this.MessageTimeout);
			this.TimerMessageTimeout.Elapsed += OnTimerMessageTimeout;

			this.eftSignOnStatus = EftSignOnStatusList.Unknown;
		}

		/// <summary>
		/// Goes through StartCommand with AbortTransaction, which is the only command
		/// StartTransaction lets through while another transaction is not Idle.
		/// </summary>
		public override EftResults CancelTransaction(string transactionRef)
		{
			return this.StartCommand(EftCommands.AbortTransaction, transactionRef);
		}

		public override bool CanCancelTranscation
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Stop followed by Start restarts the countdown from the full interval. The incoming
		/// connection calls this for every message it receives, so the timeout measures silence,
		/// not total transaction time.
		/// </summary>
		public void ResetMessageTimeout()
		{
			PosDevice.DeviceLoggerStatic("Resetting message timeout");
			this.TimerMessageTimeout.Stop();
			this.TimerMessageTimeout.Start();
		}

        public override string GetLastTicket
        {
            get
            {
				PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:GetLastTicket '{0}'", this.lastTicket));
				return lastTicket;
            }
        }

        /// <summary>
        /// Reports true for eight commands only. StartTransaction's switch also builds requests for
        /// others, such as Reservation, CashAdvance and Custom1.
        /// </summary>
        public override bool CommandSupported(EftCommands command)
        {
			return command == EftCommands.CasherInput || command == EftCommands.CancelLastTransaction || command == EftCommands.Refund || command == EftCommands.Sale || command == EftCommands.AbortTransaction || command == EftCommands.ReprintLastTicket || command == EftCommands.SignOff || command == EftCommands.SignOn;
        }

        /// <summary>
        /// CloseConnections drops only the outgoing connection, so the listener is disconnected
        /// here separately.
        /// </summary>
        public override void CloseDevice()
		{
			PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:CloseDevice.");
			this.CloseConnections();
			this.CCVPosIncomingConnection.Disconnect();
		}

		/// <summary>
		/// Returns PortInUse when the listener cannot start and InvalidParameter when parsing or
		/// setup throws. A failure to read the saved ticket is only logged, and the result is still
		/// Success.
		/// </summary>
		public override PosDevice.DeviceError OpenDevice(string DeviceName, string LogicalName, string Parameters)
		{
			PosDevice.DeviceLoggerStatic(string.Format("CCVPOS C-TAP Device version 3.2, parameters='{0}'.", Parameters));

			try
			{
				PosDevice.DeviceLoggerStatic(string.Format("CCVPOS C-TAP base version check"));
				System.Reflection.Assembly reflection = System.Reflection.Assembly.GetAssembly(typeof(EftDeviceBase));
				if (reflection != null)
				{
					System.Reflection.AssemblyName assemblyName = reflection.GetName();
					Version version = assemblyName.Version;
					PosDevice.DeviceLoggerStatic(string.Format("DLL {0}, Version {1}", assemblyName.Name, version.ToString()));
					// The check clears OldPosApp for base assembly versions 2.8 and later, and for
					// any version 3.x or higher. For example, 2.7 leaves it true, 2.8 and 2.9
					// clear it, and 3.0 clears it through the second clause.
					if (version.Major >= 2 && version.Minor >= 8 || version.Major >= 3)
					{
						OldPosApp = false;
					}
				}
			}
			catch(Exception ex)
            {
				PosDevice.DeviceLoggerStatic("CCVPOS could not check the version, error " + ex.Message);

			}
			// Defaults in milliseconds; the connection default of 300000 is five minutes. Currency
			// falls back to EUR, and WorkstationID stays unset unless the CCVWSID key is given.
			int ConnectionTimeout = 300000;
			int ListenPort = 0;
			int WorkstationPort = 0;
			this.Currency = "EUR";
			string WorkstationIP = ""; 
			string ListenIP = "";
			string[] Splitted = base.SplitParameters(Parameters);

			try
			{
				for (int i = 0; i < Splitted.Length; i++)
				{
					string fieldvalue = Splitted[i];
					// Only entries with exactly one '=' are used, so "a=b=c" and "flag" are
					// ignored. Keys match case-sensitively and unknown keys are skipped. A
					// non-numeric port or timeout makes Convert.ToInt32 throw, which ends in
					// InvalidParameter.
					if (fieldvalue.Split(new[] { '=' }).Length == 2)
					{
						string[] parts = fieldvalue.Split(new[] { '=' });
						if (parts[0] == "CCVEngineIPAddress") 
						{ 
							WorkstationIP = parts[1]; 
						};
						if (parts[0] == "POSIPPort") 
						{
							ListenPort = Convert.ToInt32(parts[1]); 
						}
						if (parts[0] == "CCVEngineIPPort")
						{
							WorkstationPort = Convert.ToInt32(parts[1]);
						}
						if (parts[0] == "POSIPAddress") 
						{ 
							ListenIP = parts[1]; 
						};
						if (parts[0] == "CCVWSID") 
						{
							this.WorkstationID = parts[1]; 
						}
						if (parts[0] == "Currency") 
						{ 
							this.Currency = parts[1]; 
						}
						if (parts[0] == "MessageTimeout") 
						{ 
							// Parameter values are in seconds; MessageTimeout=30 becomes 30000 ms.
							MessageTimeout = Convert.ToInt32(parts[1]) * 1000; 
						}
						if (parts[0] == "ConnectionTimeout") 
						{
							ConnectionTimeout = Convert.ToInt32(parts[1]) * 1000;
						}
					}
				}

				// The timer was created with the default interval, so it picks up a configured
				// MessageTimeout only here and again in StartTransaction.
				this.TimerMessageTimeout.Interval = this.MessageTimeout;
				
				// ConnectionTimeout is passed in milliseconds as computed above.
				CCVPosOutgoingConnection = new CCVPosOutgoing(SocketConnector.socketconnectormode.async, ConnectionTimeout);
				CCVPosAbortConnection = new CCVPosOutgoing(SocketConnector.socketconnectormode.async, ConnectionTimeout);
				CCVPosIncomingConnection = new CCVPosIncoming(SocketConnector.socketconnectormode.async, ConnectionTimeout, this);
				CCVPosOutgoingConnection.WorkstationID = WorkstationID;
				CCVPosAbortConnection = new CCVPosOutgoing(SocketConnector.socketconnectormode.async, ConnectionTimeout);
				CCVPosIncomingConnection.WorkstationID = WorkstationID;

				// All three connections report timeouts and display messages to the same handlers.
				// Approval and failure from any connection end the transaction the same way, and
				// only the abort connection gets the abort result handlers.
				CCVPosOutgoingConnection.ConnectionTimeoutCallback += this.OnConnectionTimeoutCallback;
				CCVPosAbortConnection.ConnectionTimeoutCallback += this.OnConnectionTimeoutCallback;
				CCVPosIncomingConnection.ConnectionTimeoutCallback += this.OnConnectionTimeoutCallback;
				CCVPosOutgoingConnection.DisplaymessageCallback += this.OnDisplaymessageCallback;
				CCVPosAbortConnection.DisplaymessageCallback += this.OnDisplaymessageCallback;
				CCVPosIncomingConnection.DisplaymessageCallback += this.OnDisplaymessageCallback;
				CCVPosIncomingConnection.PrintmessageCallback += this.OnPrintmessageCallback;
				CCVPosIncomingConnection.InputmessageCallback += this.OnInputmessageCallback;
				CCVPosIncomingConnection.TransactionfailedmessageCallback += this.OnTransactionfailedmessageCallback;
				CCVPosIncomingConnection.TransactionapprovedmessageCallback += this.OnTransactionapprovedmessageCallback;
				CCVPosOutgoingConnection.TransactionfailedmessageCallback += this.OnTransactionfailedmessageCallback;
				CCVPosOutgoingConnection.TransactionapprovedmessageCallback += this.OnTransactionapprovedmessageCallback;
				CCVPosAbortConnection.TransactionfailedmessageCallback += this.OnTransactionfailedmessageCallback;
				CCVPosAbortConnection.TransactionapprovedmessageCallback += this.OnTransactionapprovedmessageCallback;
				CCVPosAbortConnection.AbortSuccessfulCallback += this.OnAbortSuccessfulCallback;
				CCVPosAbortConnection.AbortFailedCallback += this.OnAbortFailedCallback;
				// The outgoing and abort connections dial the engine's address, while the incoming
				// connection listens on the local POS address and port.
				CCVPosOutgoingConnection.ipadress = WorkstationIP;
				CCVPosOutgoingConnection.ipport = WorkstationPort;
				CCVPosAbortConnection.ipadress = WorkstationIP;
				CCVPosAbortConnection.ipport = WorkstationPort;
				CCVPosIncomingConnection.ipport = ListenPort;
				CCVPosIncomingConnection.ipadress = ListenIP;

				if (!CCVPosIncomingConnection.Listen())
				{
					PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:OpenDevice: opening listener on channel 1 failed.");
					return PosDevice.DeviceError.PortInUse;
				}
			}
			catch (Exception ex)
			{
				PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:OpenDevice exception '{0}'.", ex.Message));
				return PosDevice.DeviceError.InvalidParameter;
			}

            // Restores lastTicket from storage, so GetLastTicket and reprints work after a
            // restart.
            try
            {
				ReadLastTicket();
			}
			catch (Exception ex)
			{
				PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:ReadLastTicket exception '{0}'.", ex.Message));
			}

			return PosDevice.DeviceError.Success;
		}

		/// <summary>
		/// Both overloads pass an empty OptionalData; StartCommand also sends zero amount, cashier
		/// and ticket IDs.
		/// </summary>
		public override EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string transactionIdentifier)
		{
			return this.StartTransaction(command, Amount, CasherId, TicketId, "", transactionIdentifier);
		}

		public override EftResults StartCommand(EftCommands command, string transactionIdentifier)
		{
			return this.StartTransaction(command, 0, 0, 0, "", transactionIdentifier);
		}

		/// <summary>
		/// Validates the command, builds the XML request, advances request IDs, marks the device
		/// Working, connects (the request is sent in OnConnected) and starts the message timer.
		/// Success means only that the request is on its way; the outcome arrives later through
		/// EftMessageEvent.
		/// </summary>
		public override EftResults StartTransaction(EftCommands command, double Amount, long CasherId, long TicketId, string OptionalData, string transactionIdentifier)
		{
			PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction.");

			// Rejects any new command while a transaction is running, unless the command is
			// AbortTransaction. For example, while the status is Working, Sale fails here but
			// AbortTransaction passes.
			if ((this.InAbortTransaction) || ((this.eftTransactionStatus != EftTransactionStatusEnum.Idle) && (command != EftCommands.AbortTransaction)))
			{
				PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction failed.");
				return EftResults.Failed;
			}

			// Cashier input is valid only as an answer to an input request that the engine has
			// sent to the listener.
			if ((command == EftCommands.CasherInput) && (!(this.InInputMessage && this.InInputMessage)))
			{
				PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction, illegal CasherInput.");
				return EftResults.Failed;
			}

			if (this.InRepeatLastMessage)
			{
				PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction:InRepeatLastMessage==true");
				this.InRepeatLastMessage = false;
			}

			// Amounts above 99999.99 are refused with a display message and are never sent;
			// negative amounts are not checked here.
			if (Amount > 99999.99)
			{
				PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction amount too high.");
				OnEftMessageEvent(EftMessagesEnum.DisplayMessage, "BEDRAG TE HOOG", "NIET BETAALD");
				return EftResults.Failed;
			}

			// CasherInput happens in the middle of a transaction and needs the stored input
			// request ID and target, so state is cleared for every other command only.
			if (command != EftCommands.CasherInput)
			{
				this.ClearState();
			}
			CCVXMLCTAP CCVXmlRequest;
			this.CurrentExecutingCommand = command;
			string paymentInstrument = "Available";
			// Forces '.' as the decimal separator whatever the machine culture. The double is not
			// padded, so 12.5 is sent as "12.5".
			var format = new CultureInfo("en-US", true).NumberFormat;
			format.NumberDecimalSeparator = ".";
			string amountFormatted = Amount.ToString(format);
			// Rounds with decimal's default to-even rule: 12.345 becomes 12.34, and 12.355 becomes
			// 12.36.
			decimal decimalAmount = System.Math.Round(Convert.ToDecimal(Amount), 2);

			// The IDs advance before the switch, so every call that gets this far uses up an ID,
			// even prefetch commands and requests that fail to build. For example, outgoing 4
			// becomes 5, incoming is set to 5, and abort to 6.
			CCVPosOutgoingConnection.RequestID = CCVPosOutgoingConnection.RequestID + 1;
			CCVPosIncomingConnection.RequestID = CCVPosOutgoingConnection.RequestID;
			CCVPosAbortConnection.RequestID = CCVPosOutgoingConnection.RequestID + 1;

			CCVXmlRequest = new CCVXMLCTAP(this.WorkstationID, this.Currency);
			CCVXmlRequest.OriginalRequestID = String.Empty;

			switch (command)
			{
				case EftCommands.Sale:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "CardPayment", amountFormatted, paymentInstrument, "", OptionalData, false))
					{
						return EftResults.Failed;
					}
					else
					{
						// Static, so the Sale amount is visible to all CCVXMLCTAP instances; only
						// Sale sets it.
						CCVXMLCTAP.OriginalPaymentAmount = decimalAmount;
						CCVXmlRequest.OriginalRequestID = CCVPosOutgoingConnection.RequestID.ToString();
					}
					break;

				// Same request as Sale, with the last argument set to true.
				case EftCommands.SaleAfterVoiceReferral:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "CardPayment", amountFormatted, paymentInstrument, "", OptionalData, true))
					{
						return EftResults.Failed;
					}
					else
					{
						CCVXmlRequest.OriginalRequestID = CCVPosOutgoingConnection.RequestID.ToString();
					}
					break;

				case EftCommands.ReprintLastTicket:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "TicketReprint", "", paymentInstrument, "", "", false))
					{
						return EftResults.Failed;
					}
					break;
				case EftCommands.ReprintLastTwoChipknipTickets:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "TicketReprint", "", paymentInstrument, "Chipknip", "", false))
					{
						return EftResults.Failed;
					}
					break;
				// The abort XML carries the outgoing connection's request ID, not the abort
				// connection's.
				case EftCommands.AbortTransaction:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "AbortRequest", "", paymentInstrument, "", "", false))
					{
						return EftResults.Failed;
					}
					break;
				case EftCommands.Refund:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "PaymentRefund", amountFormatted, paymentInstrument, "", "", false))
					{
						return EftResults.Failed;
					}
					else
					{
						CCVXmlRequest.OriginalRequestID = CCVPosOutgoingConnection.RequestID.ToString();
					}
					break;
				case EftCommands.CancelLastTransaction:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "PaymentReversal", amountFormatted, paymentInstrument, "", OptionalData, false))
					{
						return EftResults.Failed;
					}
					else
					{
						CCVXmlRequest.OriginalRequestID = CCVPosOutgoingConnection.RequestID.ToString();
					}
					break;
				// Builds a device response to the pending input request using the stored request
				// ID and target, with OptionalData as the entered value.
				case EftCommands.CasherInput:
					var Result = "Success";
					var Message = "Success";
					if (!CCVXmlRequest.CreateDeviceResponseForInput(this.WorkstationID, this.InputRequestRequestID, this.InputRequestDeviceTarget, Result, OptionalData, Message))
					{
						return EftResults.Failed;
					}
					break;

				case EftCommands.Reservation:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "CardReservation", amountFormatted, paymentInstrument, "", OptionalData, false))
					{
						return EftResults.Failed;
					}
					else
					{
						CCVXmlRequest.OriginalRequestID = CCVPosOutgoingConnection.RequestID.ToString();
					}
					break;

				case EftCommands.CashAdvance:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "CashAdvance", amountFormatted, paymentInstrument, "", OptionalData, false))
					{
						return EftResults.Failed;
					}
					else
					{
						CCVXmlRequest.OriginalRequestID = CCVPosOutgoingConnection.RequestID.ToString();
					}
					break;
				// These two commands return Success without sending anything or changing the
				// status, though state has been cleared and a request ID used up.
				case EftCommands.CardPrefetch:
					PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction, CardPrefetch.");
					return EftResults.Success;
				case EftCommands.AbortCardPrefetch:
					PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction, AbortCardPrefetch.");
					return EftResults.Success;
				case EftCommands.Custom1:
					if (!CCVXmlRequest.CreateCardServiceRequest(Convert.ToString(CCVPosOutgoingConnection.RequestID), "TransactionConsultation", "", paymentInstrument, "", "", false))
					{
						return EftResults.Failed;
					}
					break;
				default:
					PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction, parsing command failed.");
					PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction, command:" + command.ToString());
					return EftResults.Failed;
			}

			// The status is set before Connect because a connect failure raises the failure
			// callback synchronously, which sets it back to Idle. The explicit reset below covers
			// the same path.
			this.eftTransactionStatus = EftTransactionStatusEnum.Working;
			if (command == EftCommands.AbortTransaction)
			{
				// The abort goes out on its own connection; the outgoing connection keeps waiting
				// for the original request's response.
				CCVPosAbortConnection.RequestAsXML = CCVXmlRequest.XmlDoc.OuterXml;
				PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:StartTransaction:'{0}'.", CCVPosAbortConnection.RequestAsXML));
				if(!CCVPosAbortConnection.Connect())
				{
					this.eftTransactionStatus = EftTransactionStatusEnum.Idle;
					return EftResults.DeviceError;
				}
			}
			else
			{
				// EftCommand must be set before Connect. The message timeout handler reads it to
				// choose between failure and unknown result, and abort requests leave it holding
				// the last non-abort command.
				CCVPosOutgoingConnection.EftCommand = command;
				CCVPosOutgoingConnection.RequestAsXML = CCVXmlRequest.XmlDoc.OuterXml;
				PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:StartTransaction:'{0}'.", CCVPosOutgoingConnection.RequestAsXML));
				// On failure the caller gets DeviceError, and subscribers will already have seen a
				// TransactionFailed event from the connection's failure callback.
				if (!CCVPosOutgoingConnection.Connect())
				{
					this.eftTransactionStatus = EftTransactionStatusEnum.Idle;
					return EftResults.DeviceError;
				}
			}

			// The timer starts only after Connect returns true, so requests that fail to connect
			// never run it.
			PosDevice.DeviceLoggerStatic(string.Format("Setting message timeout for {0}", this.MessageTimeout));
			this.TimerMessageTimeout.Interval = this.MessageTimeout;
			this.TimerMessageTimeout.Enabled = true;
			this.TimerMessageTimeout.Start();

			PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:StartTransaction, success.");
			return EftResults.Success;
		}

		/// <summary>
		/// Flags are taken from the incoming connection whichever connection raised the event; that
		/// connection fills them in just before calling this.
		/// </summary>
		public void OnDisplaymessageCallback(string DisplayMessage1, string DisplayMessage2)
		{
			this.receiptCopies = CCVPosIncomingConnection.ReceiptCopies;
			this.signatureNeeded = CCVPosIncomingConnection.RequestSignature;
			this.requestIdentification = CCVPosIncomingConnection.RequestIdentification;
			this.signatureMerchant = CCVPosIncomingConnection.RequestMerchantSignature;

			PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:OnDisplaymessageCallback:'{0}','{1}'.", DisplayMessage1, DisplayMessage2));
			OnEftMessageEvent(EftMessagesEnum.DisplayMessage, DisplayMessage1, DisplayMessage2);
		}

		/// <summary>
		/// The ticket is saved before the print event is raised. A storage error is logged and does
		/// not stop printing.
		/// </summary>
		public void OnPrintmessageCallback(string PrintMessage)
		{
			PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:OnPrintmessageCallback: '{0}'.", PrintMessage));
			this.receiptCopies = CCVPosIncomingConnection.ReceiptCopies;
			this.signatureNeeded = CCVPosIncomingConnection.RequestSignature;
			this.signatureMerchant = CCVPosIncomingConnection.RequestMerchantSignature;
			this.requestIdentification = CCVPosIncomingConnection.RequestIdentification;
			try
			{
				lastTicket = PrintMessage;
				WriteLastTicket();
			}
			catch (Exception ex)
			{
				PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:ReadLastTicket exception '{0}'.", ex.Message));
			}

			OnEftPrinterEvent(PrintMessage);
		}

		/// <summary>
		/// Records the pending request for a later CasherInput. Nothing is sent back to the engine
		/// here; the answer only goes out when the host calls StartTransaction with CasherInput.
		/// </summary>
		public void OnInputmessageCallback(string RequestID, string RequestType, string InDeviceTarget, string InCommandType, string MinLength, string MaxLength, string TimeOut)
		{
			PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPos:OnInputmessageCallback: ''.");
			try
			{
				this.InputRequestRequestID = RequestID;
				this.InputRequestDeviceTarget = InDeviceTarget;
				this.InputRequestType = RequestType;
				this.InInputMessage = true;
				// Packs the input constraints into Data1 as
				// "MinLength|MaxLength|TimeOut|CommandType|Target", for example "4|6|30|...", and
				// leaves Data2 empty.
				OnEftMessageEvent(EftMessagesEnum.InputMessage, string.Format("{0}|{1}|{2}|{3}|{4}", MinLength, MaxLength, TimeOut, InCommandType, InDeviceTarget), "");
			}
			catch (Exception ex)
			{
				PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:OnInputmessageCallback exception '{0}'.", ex.Message));
			}
		}

		/// <summary>
		/// Used when no reply arrived in time for a command other than a reprint. It raises
		/// DeviceError instead of TransactionFailed, while also returning to Idle and closing the
		/// outgoing connection.
		/// </summary>
		public void TransactionUnknownResult()
		{
			PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:TransactionUnkonwnResult."));
			this.lastCardName = "";
			this.approvalCode = "";
			OnEftMessageEvent(EftMessagesEnum.DeviceError, "", "");
			this.eftTransactionStatus = EftTransactionStatusEnum.Idle;
			this.TimerMessageTimeout.Enabled = false;
			this.TimerMessageTimeout.Stop();

			CloseConnections();
		}

		/// <summary>
		/// Reached from an engine failure reply, a connect or send failure, an unknown reply, a
		/// connection timeout or a reprint message timeout. Each path clears card data, raises
		/// TransactionFailed, stops the timer and closes the outgoing connection.
		/// </summary>
		public void OnTransactionfailedmessageCallback(string Message1)
		{
			PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:OnTransactionfailedmessageCallback:'{0}'.", Message1));

			this.lastCardName = "";
			this.approvalCode = "";
			OnEftMessageEvent(EftMessagesEnum.TransactionFailed, Message1, "");
			this.eftTransactionStatus = EftTransactionStatusEnum.Idle;
			this.TimerMessageTimeout.Enabled = false;
			this.TimerMessageTimeout.Stop();

			CloseConnections();
		}

		/// <summary>
		/// Copies the result fields from the outgoing connection, which set them just before
		/// raising this.
		/// </summary>
		public void OnTransactionapprovedmessageCallback(string Message1, string Message2)
		{
			PosDevice.DeviceLoggerStatic(string.Format("PosEftDeviceCCVPos:OnTransactionapprovedmessageCallback:'{0}'.", Message1));

			this.lastCardName = CCVPosOutgoingConnection.CardCircuit;
			this.approvalCode = CCVPosOutgoingConnection.ApprovalCode;
			this.receiptCopies = CCVPosOutgoingConnection.ReceiptCopies;
			this.signatureNeeded = CCVPosOutgoingConnection.RequestSignature;
			// The tip is copied only for Sale; for other commands tipAmount keeps its earlier
			// value, which ClearState does not reset.
			if(this.CurrentExecutingCommand == EftCommands.Sale)
			    this.tipAmount = CCVPosOutgoingConnection.TipAmount;
			// The event is raised before the status becomes Idle, so a subscriber calling
			// StartTransaction from inside its handler is rejected by the idle check.
			OnEftMessageEvent(EftMessagesEnum.TransactionApproved, Message1, Message2);
			this.eftTransactionStatus = EftTransactionStatusEnum.Idle;
			this.TimerMessageTimeout.Enabled = false;
			this.TimerMessageTimeout.Stop();
			
			CloseConnections();

			if (this.InInputMessage)
			{
				this.InInputMessage = false;
			}
		}

		/// <summary>
		/// The abort result only frees the abort connection; the original request still ends
		/// through its own response or the message timer.
		/// </summary>
		public void OnAbortSuccessfulCallback()
		{
			CCVPosAbortConnection.Disconnect();
			this.InAbortTransaction = false;
		}

		public void OnAbortFailedCallback()
		{
			CCVPosAbortConnection.Disconnect();
			this.InAbortTransaction = false;
		}

		/// <summary>
		/// Raising the event is skipped when nothing is subscribed.
		/// </summary>
		protected virtual void OnEftMessageEvent(EftMessagesEnum msg, string Data1, string Data2)
		{
			if (EftMessageEvent != null)
			{
				EftMessageEvent(this, msg, Data1, Data2);
			}
		}

		protected virtual void OnEftPrinterEvent(string Data1)
		{
			if (EftPrintEvent != null)
			{
				EftPrintEvent(this, Data1, false);
			}
		}

		/// <summary>
		/// The incoming listener is left open between transactions, so the engine can connect again
		/// for the next one.
		/// </summary>
		private void CloseConnections()
		{
			PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPOS:CloseConnections.");
			CCVPosOutgoingConnection.Disconnect();
		}

		/// <summary>
		/// Wired to all three connections: it stops the timer and ends the transaction as a failure
		/// with "Connection Timeout".
		/// </summary>
		public void OnConnectionTimeoutCallback()
		{
			this.TimerMessageTimeout.Enabled = false;
			this.TimerMessageTimeout.Stop();

			PosDevice.DeviceLoggerStatic("PosEftDeviceCCVPOS:OnConnectionTimeoutCallback.");

			OnTransactionfailedmessageCallback("Connection Timeout");
		}

		// Called when the "message received" timeout fires
		private void OnTimerMessageTimeout(Object source, ElapsedEventArgs e)
		{
			// The timer repeats by default, so it is stopped first to keep the handler from
			// running again.
			this.TimerMessageTimeout.Enabled = false;
			this.TimerMessageTimeout.Stop();

			PosDevice.DeviceLoggerStatic(" PosEftDeviceCCVPOS:OnTimerMessageTimeout.");

			this.InRepeatLastMessage = false;
			PosDevice.DeviceLoggerStatic(" PosEftDeviceCCVPOS:OnTimerMessageTimeout, retrying the last message failed apparently, aborting the transaction.");
			// A reprint that times out is reported as a plain failure. Any other command ends with
			// an unknown result, because the engine may have completed it.
			if (CCVPosOutgoingConnection.EftCommand != EftCommands.ReprintLastTicket)
			{
				this.TransactionUnknownResult();
			}
			else
			{
				OnTransactionfailedmessageCallback("Message Timeout");

            }
		}

		/// <summary>
		/// Resets the per-transaction results and the pending input request before each new command
		/// except CasherInput, so values from an earlier transaction do not leak into the next one.
		/// </summary>
		private void ClearState()
		{
			this.lastCardName = "";
			this.approvalCode = "";
			this.receiptCopies = 0;
			this.signatureNeeded = false;
			this.requestIdentification = false;
			this.InInputMessage = false;
			this.InputRequestRequestID = "";
			this.InputRequestDeviceTarget = "";
			this.InputRequestType = "";
			// The check lets this run before OpenDevice has created the listener.
			if(this.CCVPosIncomingConnection != null)
            {
				this.CCVPosIncomingConnection.RequestIdentification = false;
				this.CCVPosIncomingConnection.RequestMerchantSignature = false;
				this.CCVPosIncomingConnection.RequestSignature = false;
            }
		}

		/// <summary>
		/// Client side of one request: Connect starts an async connect, OnConnected sends
		/// RequestAsXML, and OnStringDataReady parses the reply. It then fills the public result
		/// fields and raises approval, failure or abort events, which EftDevice subscribes to in
		/// OpenDevice.
		/// </summary>
		internal class CCVPosOutgoing: SocketConnector
		{
			public string CardCircuit;
			public string ApprovalCode;
			public int RequestID;
			public string WorkstationID;

            public int ReceiptCopies;
			public bool RequestSignature;
			public bool RequestIdentification;
			public bool RequestMerchantSignature;
            public string RelatedRequestType;
            public decimal TipAmount;

			public event CCVPosIncomingDisplaymessageCallback DisplaymessageCallback;
			public event CCVPosOutgoingConnectionTimeoutCallback ConnectionTimeoutCallback;
			public event CCVPosIncomingTransactionapprovedmessageCallback TransactionapprovedmessageCallback;
			public event CCVPosIncomingTransactionfailedmessageCallback TransactionfailedmessageCallback;
			public event CCVPosOutgoingAbortSuccessfulCallback AbortSuccessfulCallback;
			public event CCVPosOutgoingAbortFailedCallback AbortFailedCallback;
			public EftCommands EftCommand;
			public string RequestAsXML;

			/// <summary>
			/// RequestID starts at 0; StartTransaction advances it before each request, so the
			/// first request sent uses 1.
			/// </summary>
			public CCVPosOutgoing(SocketConnector.socketconnectormode mymode, int ConnectionTimeoutSeconds): base(mymode, ConnectionTimeoutSeconds)
			{
				this.RequestID = 0;
			}

			/// <summary>
			/// A failed or throwing connect raises the failure callback and also returns false, so
			/// the caller sees both.
			/// </summary>
			public override Boolean Connect()
			{
				PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:Connect to {0}:{1}.", this.ipadress, this.ipport));
				try
				{
					if (!base.Connect())
					{
						PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:Connect to {0}:{1} failed.", this.ipadress, this.ipport));
						this.TransactionfailedmessageCallback("Connect Failed");
						return false;
					}
				}
				catch (Exception ex)
				{
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:Connect exception '{0}'.", ex.Message));
					this.TransactionfailedmessageCallback("Connect Failed");
					return false;
				}

				return true;
			}

			/// <summary>
			/// Runs when the async connect completes. If the base class leaves the state
			/// disconnected, the connect counts as a failure.
			/// </summary>
			public override void OnBeginConnect(IAsyncResult ar)
			{
				try
				{
					PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:OnBeginConnect.");
					base.OnBeginConnect(ar);

					if (this.state == socketconnectorstates.disconnected)
					{
						PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:OnConnect, not connected.");
						this.TransactionfailedmessageCallback("Connect Failed");
					}
				}
				catch (Exception ex)
				{
					this.TransactionfailedmessageCallback("Connect Failed");
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:OnConnect exception '{0}'.", ex.Message));
				}
			}

			/// <summary>
			/// The timeout callback is raised even when the base handling throws, so the device is
			/// always told.
			/// </summary>
			public override void OnConnectionTimeout()
			{
				try
				{
					PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:OnConnectionTimeout.");
					base.OnConnectionTimeout();
					this.ConnectionTimeoutCallback();
				}
				catch (Exception ex)
				{
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:OnConnectionTimeout exception '{0}'.", ex.Message));
					this.ConnectionTimeoutCallback();
				}
			}

			/// <summary>
			/// Sending here ties each request to a fresh connection, so RequestAsXML must be set
			/// before Connect.
			/// </summary>
			public override void OnConnected()
			{
				PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:OnConnected.");
				base.OnConnected();

				if (!this.Send(RequestAsXML))
				{
					TransactionfailedmessageCallback("Transaction Failed.");
				}
			}

			/// <summary>
			/// Exceptions from the base receive path become a transaction failure instead of
			/// escaping the socket callback.
			/// </summary>
			public override void OnRecievedData(IAsyncResult ar)
			{
				try
				{
					PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:OnRecievedData.");
					base.OnRecievedData(ar);

				}
				catch (Exception ex)
				{
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:OnRecievedData exception '{0}'.", ex.Message));
					TransactionfailedmessageCallback("Transaction Failed.");
				}
			}

			/// <summary>
			/// Prefixes the ASCII payload with its length, most significant byte first, and returns
			/// false on a send error or exception.
			/// </summary>
			public Boolean Send(string DataToSend)
			{
				try
				{
					PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:Sending.");
					// BitConverter gives host byte order, so the bytes are reversed into
					// big-endian on little-endian hosts. For example, length 300 (0x12C) becomes
					// 00 00 01 2C.
					Byte[] sendBytes = new Byte[DataToSend.Length + 4];
					Byte[] tempBytes;
					tempBytes = System.BitConverter.GetBytes(DataToSend.Length);
					sendBytes[0] = tempBytes[3];
					sendBytes[1] = tempBytes[2];
					sendBytes[2] = tempBytes[1];
					sendBytes[3] = tempBytes[0];
					// ASCII gives one byte per character, so the prefix matches the payload;
					// characters outside ASCII are sent as '?'.
					System.Text.Encoding.ASCII.GetBytes(DataToSend, 0, DataToSend.Length, sendBytes, 4);
					if (!base.Send(sendBytes))
					{
						PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:Send to {0}:{1} failed.", this.ipadress, this.ipport));
						return false;
					}
				}
				catch (Exception ex)
				{
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:Send exception '{0}'.", ex.Message));
					return false;
				}

				return true;
			}

			public override void OnStringDataReady(string DataAsXMLString, SocketConnectionstate sockectconnectionstate)
			{
				try
				{
					// Double quotes are turned into single quotes before logging and parsing.
					DataAsXMLString = DataAsXMLString.Replace("\"", "'");
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:OnStringDataReady, received xml '{0}'.", DataAsXMLString));

					CCVXMLCTAP CCVXmlReply;
					CCVXmlReply = new CCVXMLCTAP(this.WorkstationID);
					CCVXMLCTAP.MessageTypes mt = CCVXmlReply.ParseMessage(DataAsXMLString);

					// Cleared for every reply, so a failure or an unknown reply leaves no card
					// data from an earlier reply.
					this.CardCircuit = "";
					this.ApprovalCode = "";


					switch (mt)
					{
						case CCVXMLCTAP.MessageTypes.CardServiceResponse:
							PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:OnStringDataReady, received cardserviceresponse with overall result {0}.", CCVXmlReply.CardServiceResponseOverallResult));
							// A response to an abort only reports whether the abort was accepted;
							// it does not end the transaction.
							if (CCVXmlReply.RequestType == "AbortRequest")
							{
								if (CCVXmlReply.CardServiceResponseOverallResult == "Success")
								{
                                    this.AbortSuccessfulCallback();
									PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:OnStringDataReady, received succesful abort request, don't do anything, wait for cardserviceresponse of original request.");
								}
								else
								{
                                    this.AbortFailedCallback();
									PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:OnStringDataReady, received failed abort request, don't do anything, wait for cardserviceresponse of original request.");
								}
							}
							else
							{
								// For a repeated last message, the repeated result is used only
								// when its original request ID matches this reply's original
								// request ID; otherwise the reply is treated as "Failure".
								if (CCVXmlReply.IsRepeastLastMessage)
								{
									if (CCVXmlReply.RepeatLastMessageOriginalRequestID == CCVXmlReply.OriginalRequestID)
									{
										CCVXmlReply.CardServiceResponseOverallResult = CCVXmlReply.RepeatLastMessageResult;
									}
									else
									{
										CCVXmlReply.CardServiceResponseOverallResult = "Failure";
									}
								}

								if (CCVXmlReply.CardServiceResponseOverallResult == "Success")
								{
									this.CardCircuit = CCVXmlReply.CardCircuit;
									this.ApprovalCode = CCVXmlReply.ApprovalCode;
									this.ReceiptCopies = CCVXmlReply.ReceiptCopies;
									this.RequestSignature = CCVXmlReply.RequestSignature;
									// Optional flags are overwritten only when present, so an
									// absent flag keeps its value from an earlier reply or from
									// ClearState.
									if (CCVXmlReply.RequestIdentification.HasValue)
									{
										this.RequestIdentification = CCVXmlReply.RequestIdentification.Value;
									}
									if (CCVXmlReply.RequestMerchantSignature.HasValue)
									{
										this.RequestMerchantSignature = CCVXmlReply.RequestMerchantSignature.Value;
									}
									this.RelatedRequestType = CCVXmlReply.RelatedRequestType;
									this.TipAmount = CCVXmlReply.TipAmount;
									this.TransactionapprovedmessageCallback(CCVXmlReply.CardServiceResponseOverallResult, "");
								}
								else
								{
									this.TransactionfailedmessageCallback(CCVXmlReply.CardServiceResponseOverallResult);
								}
							}
							break;
						// A ServiceResponse carries only the card circuit and approval code; the
						// receipt, signature and tip fields keep their earlier values.
						case CCVXMLCTAP.MessageTypes.ServiceResponse:
							PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:OnStringDataReady, received serviceresponse with overall result {0}.", CCVXmlReply.CardServiceResponseOverallResult));
							if (CCVXmlReply.CardServiceResponseOverallResult == "Success")
							{
								this.CardCircuit = CCVXmlReply.CardCircuit;
								this.ApprovalCode = CCVXmlReply.ApprovalCode;
								this.TransactionapprovedmessageCallback(CCVXmlReply.CardServiceResponseOverallResult, "");
							}
							else
							{
								this.TransactionfailedmessageCallback(CCVXmlReply.CardServiceResponseOverallResult);
							}
							break;
						// Any other message type ends the transaction as a failure.
						default:
							PosDevice.DeviceLoggerStatic(" CCVPosOutgoing:OnStringDataReady, received unknown Message1.");
							this.TransactionfailedmessageCallback("Failure");
							break;
					}
				}
				catch (Exception ex)
				{
					// No callback is raised on an exception, so the transaction then ends only
					// through the message timer.
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:OnStringDataReady, exception '{0}'.", ex.Message));
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosOutgoing:OnStringDataReady, exception type '{0}' stack {1}.", ex, ex.StackTrace));
				}
			}
		}

		/// <summary>
		/// Listener the engine connects to during a transaction. It handles display, print and
		/// input requests, answers output requests at once, and restarts the device's message timer
		/// for every message.
		/// </summary>
		internal class CCVPosIncoming: SocketConnector
		{
			public int RequestID;
			public string WorkstationID;

			public int ReceiptCopies;
			public bool RequestSignature;
			public bool RequestIdentification;
			public bool RequestMerchantSignature;

            /// <summary>
            /// Back-reference used only to restart the owning device's message timer.
            /// </summary>
            private EftDevice myDevice;

			public event CCVPosIncomingDisplaymessageCallback DisplaymessageCallback;
			public event CCVPosIncomingPrintmessageCallback PrintmessageCallback;
			public event CCVPosIncomingInputmessageCallback InputmessageCallback;
			public event CCVPosIncomingConnectionTimeoutCallback ConnectionTimeoutCallback;
			public event CCVPosIncomingTransactionapprovedmessageCallback TransactionapprovedmessageCallback;
			public event CCVPosIncomingTransactionfailedmessageCallback TransactionfailedmessageCallback;

			public CCVPosIncoming(SocketConnector.socketconnectormode mymode, int ConnectionTimeoutSecondsRef, EftDevice device): base(mymode, ConnectionTimeoutSecondsRef)
			{
				this.RequestID = 0;
                this.myDevice = device;
            }

			/// <summary>
			/// Returns false instead of throwing, which OpenDevice turns into PortInUse.
			/// </summary>
			public override Boolean Listen()        
			{
				try
				{
					PosDevice.DeviceLoggerStatic(" CCVPosIncoming:StartListening.");
					if (!base.Listen())
					{
						PosDevice.DeviceLoggerStatic(string.Format(" CCVPosIncoming:StartListening on {0}.", this.ipadress));
						return false;
					}
				}
				catch (Exception ex)
				{
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosIncoming:StartListening exception '{0}'.", ex.Message));
					return false;
				}

				return true;
			}

			/// <summary>
			/// Parses one framed message from an engine connection. It dispatches display, print or
			/// input requests to EftDevice, and replies on the same connection only for output
			/// requests.
			/// </summary>
			public override void OnStringDataReady(string DataAsXMLString, SocketConnectionstate SocketConnectionstateRef)
			{
				try
				{
					var Result = "Success";
					string Message3 = "Success";
					string ReplyAsXML = "";
					string OutputTarget = "";
					DataAsXMLString = DataAsXMLString.Replace("\"", "'");
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosIncoming:OnStringDataReady, xml='{0}'.", DataAsXMLString));

					CCVXMLCTAP CCVXmlReply;
					CCVXmlReply = new CCVXMLCTAP(this.WorkstationID);
					CCVXMLCTAP.MessageTypes mt = CCVXmlReply.ParseMessage(DataAsXMLString);

                    // Runs for every parsed message, unknown types included, before dispatch, so
                    // any sign of life from the engine keeps the transaction alive.
                    this.myDevice.ResetMessageTimeout();

                    switch (mt)
					{
						case CCVXMLCTAP.MessageTypes.DeviceRequestForOutput:
						case CCVXMLCTAP.MessageTypes.DeviceRequestForInputOutput:
							// The flags are stored before the callbacks run, because
							// OnDisplaymessageCallback and OnPrintmessageCallback read them from
							// this connection.
							this.ReceiptCopies = CCVXmlReply.ReceiptCopies;
							this.RequestSignature = CCVXmlReply.RequestSignature;
							if (CCVXmlReply.RequestIdentification.HasValue)
							{
								this.RequestIdentification = CCVXmlReply.RequestIdentification.Value;
							}
							if (CCVXmlReply.RequestMerchantSignature.HasValue)
							{
								this.RequestMerchantSignature = CCVXmlReply.RequestMerchantSignature.Value;
							}

							// Output for other device types gets neither callback but is still
							// answered with success below.
							if (CCVXmlReply.OutputDeviceType == CCVXMLCTAP.OutputDeviceTypes.CashierDisplay)
							{
								this.DisplaymessageCallback(CCVXmlReply.DeviceRequestMessage1, CCVXmlReply.DeviceRequestMessage2);
							}
							if (CCVXmlReply.OutputDeviceType == CCVXMLCTAP.OutputDeviceTypes.Printer)
							{
								this.PrintmessageCallback(CCVXmlReply.DeviceRequestMessage1);

							}
							// Every output request is acknowledged with Success, using the
							// engine's request ID and output target.
							OutputTarget = CCVXmlReply.DeviceRequestOutDeviceTarget;
							ReplyAsXML = CCVXmlReply.CreateDeviceResponseForOutput(CCVXmlReply.RequestID, OutputTarget, Message3, Result);
							break;
						// No reply is built for input requests, so ReplyAsXML stays empty; the
						// answer is sent later over the outgoing connection as a CasherInput
						// request.
						case CCVXMLCTAP.MessageTypes.DeviceRequestForInput:
							this.InputmessageCallback(CCVXmlReply.RequestID, CCVXmlReply.RequestType, CCVXmlReply.DeviceRequestInDeviceTarget, CCVXmlReply.InputCommandType, CCVXmlReply.InputCommandMinLength, CCVXmlReply.InputCommandMaxLength, CCVXmlReply.InputCommandTimeOut);
							break;
						default:
							PosDevice.DeviceLoggerStatic(" CCVPosIncoming:OnStringDataReady, received unknown Message1.");
							break;
					}

					// Uses the same four-byte big-endian length framing as CCVPosOutgoing.Send.
					if (ReplyAsXML.Length > 0)
					{
						PosDevice.DeviceLoggerStatic(string.Format(" CCVPosIncoming:OnStringDataReady, sending response '{0}'.", ReplyAsXML));
						Byte[] sendBytes = new Byte[ReplyAsXML.Length + 4];
						Byte[] tempBytes;
						tempBytes = System.BitConverter.GetBytes(ReplyAsXML.Length);
						sendBytes[0] = tempBytes[3];
						sendBytes[1] = tempBytes[2];
						sendBytes[2] = tempBytes[1];
						sendBytes[3] = tempBytes[0];
						System.Text.Encoding.ASCII.GetBytes(ReplyAsXML, 0, ReplyAsXML.Length, sendBytes, 4);
						// The reply goes back on the connection the request arrived on, not on the
						// outgoing connection.
						SocketConnectionstateRef.SendAsync(sendBytes, new AsyncCallback(this.OnEndSend));
					}
				}
				catch (Exception ex)
				{
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosIncoming:OnStringDataReady exception '{0}'.", ex.Message));
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosIncoming:OnStringDataReady exception type '{0}' stack {1}.", ex, ex.StackTrace));
				}
			}

			/// <summary>
			/// Unlike CCVPosOutgoing, an exception here is only logged and the timeout callback is
			/// not raised.
			/// </summary>
			public override void OnConnectionTimeout()
			{
				try
				{
					PosDevice.DeviceLoggerStatic(" CCVPosIncoming:OnConnectionTimeout.");
					base.OnConnectionTimeout();
					this.ConnectionTimeoutCallback();
				}
				catch (Exception ex)
				{
					PosDevice.DeviceLoggerStatic(string.Format(" CCVPosIncoming:OnConnectionTimeout exception '{0}'.", ex.Message));
				}
			}

		}
	}
}
