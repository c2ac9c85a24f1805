/*
 * Builds and reads XML messages in the retail namespace for a card payment terminal link. The
 * Create methods assemble outgoing CardServiceRequest, ServiceRequest and DeviceResponse
 * documents. ParseMessage classifies an incoming DeviceRequest, CardServiceResponse or
 * ServiceResponse and copies its attributes into public fields. The instance holds state:
 * ParseMessage and every Create method except CreateDeviceResponseForOutput replace the shared
 * XmlDoc field, so the caller must take what it needs from XmlDoc before the next call.
 * Constructor settings feed the two request builders, but ParseMessage overwrites WorkstationID,
 * and later requests and output replies then carry that value. Exceptions are logged and turned
 * into a false result, or, in ParseMessage, into whatever type had been reached.
 */
using System;
using System.Xml;

namespace Lantetec.Domain.EftDevices
{
    /// <summary>
    /// Most public fields describe only the last message handled, but a field that a message does
    /// not touch keeps its earlier value. Callers should read the fields right after each parse.
    /// </summary>
    public class CCVXMLCTAP
    {
        #region ParseXML
        /// <summary>
        /// Holds the last built or parsed document. CreateCardServiceRequest, CreateServiceRequest,
        /// CreateDeviceResponseForInput and ParseMessage each assign a new XmlDocument here as they
        /// start, so a document is lost as soon as the next of these runs.
        /// </summary>
        public XmlDocument XmlDoc;
        /// <summary>
        /// ParseMessage returns one of these values. DeviceRequestForInputOutput is chosen when a
        /// DeviceRequest has both a matched Output target and an Input element. Unknown comes back
        /// when the root matches none of the three handled names or parsing fails before a type is
        /// set.
        /// </summary>
        public enum MessageTypes { Unknown = 0, CardServiceResponse = 1, ServiceResponse = 2, DeviceRequestForOutput = 3, DeviceRequestForInput = 4, DeviceRequestForInputOutput = 5 };
        public enum OutputDeviceTypes { Unknown = 0, CashierDisplay = 1, Printer = 2, CustomerDisplay = 3, DeliveryBox = 4, JournalPrinter = 5, eJournal = 6 };
        public enum InputCommandTypes { Unknown = 0, GetDecimals = 1, GetMenu = 2 };

        public MessageTypes MessageType;
        /// <summary>
        /// Set by ParseMessage to the last output target it matched. It is Unknown when a
        /// DeviceRequest names none of JournalPrinter, E-Journal, CashierDisplay or Printer, and it
        /// is not reset for other message types.
        /// </summary>
        public OutputDeviceTypes OutputDeviceType;

        /// <summary>
        /// A plain string rather than an InputCommandTypes value. ParseMessage stores "GetDecimals"
        /// or "GetMenu" here, or leaves it empty for any other command text.
        /// </summary>
        public string InputCommandType;

        /// <summary>
        /// Filled from the RequestID attribute of the parsed root. ParseMessage resets it to "0"
        /// first, so "0" means the attribute was absent.
        /// </summary>
        public string RequestID;
        public string WorkstationID;
        public string RequestType;
        public string OriginalRequestID;
        /// <summary>
        /// Difference between the TotalAmount accepted in a CardServiceResponse and the static
        /// OriginalPaymentAmount. It is zero when the amount is missing or cannot be parsed.
        /// </summary>
        public decimal TipAmount;
        /// <summary>
        /// Static, so every instance shares one value, and the caller must set it before the
        /// response arrives. ParseMessage only reads it, when it computes TipAmount.
        /// </summary>
        public static decimal OriginalPaymentAmount = 0;
        
        public int ReceiptCopies;
        public bool RequestSignature;
        /// <summary>
        /// RequestIdentification and RequestMerchantSignature are nullable so that null, the reset
        /// value, means "not stated". Only an Authorisation attribute can make them an explicit
        /// false; an Output attribute can only set them to true.
        /// </summary>
        public bool? RequestIdentification;
        public bool? RequestMerchantSignature;
        public string RelatedRequestType;

        /// <summary>
        /// True only while the last parsed CardServiceResponse had RequestType RepeatLastMessage.
        /// The two fields below then carry the ID and result of the original request, taken from
        /// its OriginalHeader.
        /// </summary>
        public Boolean IsRepeastLastMessage;
        public string RepeatLastMessageOriginalRequestID;
        public string RepeatLastMessageResult;
        /// <summary>
        /// This field and the two message fields carry the output to render. For a cashier display,
        /// Message1 and Message2 hold the first two text lines. For a printer, Message1 gets the
        /// lines joined with '|' plus formatting markers, and Message2 gets the same lines run
        /// together.
        /// </summary>
        public string DeviceRequestOutDeviceTarget;
        public string DeviceRequestMessage1;
        public string DeviceRequestMessage2;

        public string DeviceRequestInDeviceTarget;
        /// <summary>
        /// These three strings are copied verbatim from the MinLength, MaxLength and TimeOut
        /// attributes of the CashierKeyboard Command. Each stays empty when its attribute is absent
        /// and is not checked for being numeric.
        /// </summary>
        public string InputCommandMinLength;
        public string InputCommandMaxLength;
        public string InputCommandTimeOut;

        /// <summary>
        /// Shared by both response kinds. Each parse resets it to empty, sets it to "Failure" once
        /// a CardServiceResponse or ServiceResponse root is found, and then replaces it with that
        /// root's OverallResult attribute if present. An empty value therefore means a
        /// DeviceRequest or an unrecognised message.
        /// </summary>
        public string CardServiceResponseOverallResult;
        public string CardCircuit;
        public string ApprovalCode;

        /// <summary>
        /// Terminal details are assigned only when the matching attributes exist and are never
        /// reset. A response without a Terminal element leaves the previous values in place.
        /// </summary>
        public string TerminalID;
        public string TerminalBatch;
        public string STAN;

        /// <summary>
        /// Namespace URI given to every namespace-qualified element the builders create.
        /// ParseMessage binds it to the 'retail' prefix for all its XPath queries, so incoming
        /// elements outside this namespace do not match.
        /// </summary>
        private const string IXRetailNamespace = "http://www.nrf-arts.org/IXRetail/namespace";

        /// <summary>
        /// These defaults stay in place for the one- and two-argument constructors: the language
        /// remains "nl". The shift and clerk remain empty, and the builders omit those elements
        /// because each is written only when its length is above zero.
        /// </summary>
        private string LanguageCode = "nl";
        private string ShiftNumber = "";
        private string ClerkID = "";
        private string Currency = "";

        /// <summary>
        /// Full constructor. Passing null for the language, shift or clerk makes the Length checks
        /// in the request builders throw; the builders log this and return false.
        /// </summary>
        public CCVXMLCTAP(string WorkstationIDRef, string LanguageCodeRef, string ShiftNumberRef, string ClerkIDRef, string CurrencyRef)
        {
            WorkstationID = WorkstationIDRef;
            LanguageCode = LanguageCodeRef;
            ShiftNumber = ShiftNumberRef;
            ClerkID = ClerkIDRef;
            Currency = CurrencyRef;
        }
        /// <summary>
        /// Leaves the default language, shift and clerk in place. Currency is used only for the
        /// TotalAmount attribute of CardServiceRequest.
        /// </summary>
        public CCVXMLCTAP(string WorkstationIDRef, string CurrencyRef)
        {
            WorkstationID = WorkstationIDRef;
            Currency = CurrencyRef;
        }

        /// <summary>
        /// Sets an empty currency, so any TotalAmount written by CreateCardServiceRequest gets an
        /// empty Currency attribute.
        /// </summary>
        public CCVXMLCTAP(string WorkstationIDRef)
        {
            WorkstationID = WorkstationIDRef;
            Currency = "";
        }
        #endregion ParseXML

        /// <summary>
        /// Builds a CardServiceRequest into XmlDoc and returns true, or logs the exception and
        /// returns false. The string parameters tested by Length must not be null: a null
        /// ApplicationID, printer status, approval code or amount throws and yields false. The
        /// amount is written as given, with no formatting or validation, and appears only when
        /// non-empty.
        /// </summary>
        public bool CreateCardServiceRequest(string RequestIDRef, string RequestTypeRef, string TotalAmountRef, string PrinterStatusRef, string ApplicationIDRef, string ApprovalCodeRef, bool VoiceReferral)
        {
            try
            {
                XmlDoc = new XmlDocument();
                // The declaration is appended first so it comes before the root element when the
                // document is written out.
                XmlDoc.AppendChild(XmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));

                // The root is namespace-qualified, but its attributes are created without a
                // namespace, so they are written unprefixed.
                XmlNode Root = XmlDoc.AppendChild(XmlDoc.CreateElement("CardServiceRequest", IXRetailNamespace));

                XmlAttribute XMLAttribute = XmlDoc.CreateAttribute("WorkstationID");
                XMLAttribute.Value = WorkstationID;
                Root.Attributes.Append(XMLAttribute);

                XMLAttribute = XmlDoc.CreateAttribute("RequestID");
                XMLAttribute.Value = RequestIDRef;
                Root.Attributes.Append(XMLAttribute);

                XMLAttribute = XmlDoc.CreateAttribute("RequestType");
                XMLAttribute.Value = RequestTypeRef;
                Root.Attributes.Append(XMLAttribute);

                // ApplicationID is optional here. CreateServiceRequest, by contrast, always writes
                // the attribute, even when it is empty.
                if (ApplicationIDRef.Length > 0)
                {
                    XMLAttribute = XmlDoc.CreateAttribute("ApplicationID");
                    XMLAttribute.Value = ApplicationIDRef;
                    Root.Attributes.Append(XMLAttribute);
                }

                XmlNode POSData = Root.AppendChild(XmlDoc.CreateElement("POSdata", IXRetailNamespace));

                if (LanguageCode.Length > 0)
                {
                    XMLAttribute = XmlDoc.CreateAttribute("LanguageCode");
                    XMLAttribute.Value = LanguageCode;
                    POSData.Attributes.Append(XMLAttribute);
                }
                // The date comes from DateTime.Today and the time from DateTime.Now, followed by
                // the fixed text "+02:00" rather than an offset computed from the clock. The seven
                // 'f' digits give the fraction down to 100-nanosecond ticks.
                POSData.AppendChild(XmlDoc.CreateElement("POSTimeStamp", IXRetailNamespace)).InnerText = String.Format("{0:yyyy-MM-dd}T{1:HH:mm:ss.fffffff}+02:00", DateTime.Today, DateTime.Now);

                if (ShiftNumber.Length > 0)
                {
                    POSData.AppendChild(XmlDoc.CreateElement("ShiftNumber", IXRetailNamespace)).InnerText = ShiftNumber;
                }
                if (ClerkID.Length > 0)
                {
                    POSData.AppendChild(XmlDoc.CreateElement("ClerkID", IXRetailNamespace)).InnerText = ClerkID;
                }
                if (PrinterStatusRef.Length > 0)
                {
                    POSData.AppendChild(XmlDoc.CreateElement("PrinterStatus", IXRetailNamespace)).InnerText = PrinterStatusRef;
                }

                // The approval code goes on POSdata as an attribute, not as a child element like
                // the shift, clerk and printer status.
                if (ApprovalCodeRef.Length > 0)
                {
                    XMLAttribute = XmlDoc.CreateAttribute("ApprovalCode");
                    XMLAttribute.Value = ApprovalCodeRef;
                    POSData.Attributes.Append(XMLAttribute);
                }

                if (VoiceReferral)
                {
                    POSData.AppendChild(XmlDoc.CreateElement("VoiceReferral", IXRetailNamespace)).InnerText = "true";
                }

                // The Currency attribute is attached even when empty; with the single-argument
                // constructor it is always empty.
                if (TotalAmountRef.Length > 0)
                {
                    XmlNode Tender = Root.AppendChild(XmlDoc.CreateElement("TotalAmount", IXRetailNamespace));
                    Tender.InnerText = TotalAmountRef;

                    XMLAttribute = XmlDoc.CreateAttribute("Currency");
                    XMLAttribute.Value = Currency;
                    Tender.Attributes.Append(XMLAttribute);

                }

                // These two status elements are always appended, with the fixed text "Available".
                // They are created without a namespace argument, unlike their siblings.
                POSData.AppendChild(XmlDoc.CreateElement("E-JournalStatus")).InnerText = "Available";
                POSData.AppendChild(XmlDoc.CreateElement("JournalPrinterStatus")).InnerText = "Available";

                // Nothing is sent from here; the caller reads the finished request from XmlDoc.
                return true;

            }
            catch (System.Xml.XmlException XmlEx)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:CreateCardServiceRequest xmlexception '{0}'.", XmlEx.Message));
            }
            catch (Exception Exception)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:CreateCardServiceRequest exception '{0}'.", Exception.Message));
            }

            // Reached only after an exception, in which case XmlDoc may hold a partly built
            // document.
            return false;
        }

        /// <summary>
        /// Builds a ServiceRequest into XmlDoc with the same root attributes and POSdata block as
        /// CreateCardServiceRequest, plus a SendOfflineTransactionsMode element. It has no amount,
        /// approval or referral parts. If any step throws, for example on a null printer status, it
        /// logs the exception and returns false.
        /// </summary>
        public bool CreateServiceRequest(string RequestIDRef, string RequestTypeRef, string ApplicationIDRef, string SendOfflineTransactionsModeRef, string PrinterStatusRef)
        {
            try
            {
                XmlDoc = new XmlDocument();
                XmlDoc.AppendChild(XmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));

                XmlNode Root = XmlDoc.AppendChild(XmlDoc.CreateElement("ServiceRequest", IXRetailNamespace));

                XmlAttribute XMLAttribute = XmlDoc.CreateAttribute("WorkstationID");
                XMLAttribute.Value = WorkstationID;
                Root.Attributes.Append(XMLAttribute);

                XMLAttribute = XmlDoc.CreateAttribute("RequestID");
                XMLAttribute.Value = RequestIDRef;
                Root.Attributes.Append(XMLAttribute);

                XMLAttribute = XmlDoc.CreateAttribute("RequestType");
                XMLAttribute.Value = RequestTypeRef;
                Root.Attributes.Append(XMLAttribute);

                XMLAttribute = XmlDoc.CreateAttribute("ApplicationID");
                XMLAttribute.Value = ApplicationIDRef;
                Root.Attributes.Append(XMLAttribute);

                // The offline-mode text is written verbatim and always present, placed in the root
                // before POSdata.
                Root.AppendChild(XmlDoc.CreateElement("SendOfflineTransactionsMode", IXRetailNamespace)).InnerText = SendOfflineTransactionsModeRef;

                XmlNode POSData = Root.AppendChild(XmlDoc.CreateElement("POSdata", IXRetailNamespace));
                if (LanguageCode.Length > 0)
                {
                    XMLAttribute = XmlDoc.CreateAttribute("LanguageCode");
                    XMLAttribute.Value = LanguageCode;
                    POSData.Attributes.Append(XMLAttribute);
                }
                POSData.AppendChild(XmlDoc.CreateElement("POSTimeStamp", IXRetailNamespace)).InnerText = String.Format("{0:yyyy-MM-dd}T{1:HH:mm:ss.fffffff}+02:00", DateTime.Today, DateTime.Now);

                if (ShiftNumber.Length > 0)
                {
                    POSData.AppendChild(XmlDoc.CreateElement("ShiftNumber", IXRetailNamespace)).InnerText = ShiftNumber;
                }
                if (ClerkID.Length > 0)
                {
                    POSData.AppendChild(XmlDoc.CreateElement("ClerkID")).InnerText = ClerkID;
                }
                if (PrinterStatusRef.Length > 0)
                {
                    POSData.AppendChild(XmlDoc.CreateElement("PrinterStatus")).InnerText = PrinterStatusRef;
                }

                return true;

            }
            catch (System.Xml.XmlException XmlEx)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:CreateServiceRequest xmlexception '{0}'.", XmlEx.Message));
            }
            catch (Exception Exception)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:CreateServiceRequest exception '{0}'.", Exception.Message));
            }
            return false;
        }
        /// <summary>
        /// Parses IncomingXML into XmlDoc, returns its MessageTypes value and fills the public
        /// fields as a side effect. Only the root element is examined by name, and since a document
        /// has one root, at most one of the three branches runs. Any exception is logged and the
        /// type reached so far is returned, with the fields possibly half-updated.
        /// </summary>
        public MessageTypes ParseMessage(string IncomingXML)
        {
            var messageType = MessageTypes.Unknown;
            try
            {
                // Malformed input throws XmlException in LoadXml. That exception is logged and
                // Unknown is returned before any field is reset.
                this.XmlDoc = new System.Xml.XmlDocument();
                this.XmlDoc.LoadXml(IncomingXML);

                // Every XPath below needs the 'retail' prefix because the messages use a default
                // namespace. An unprefixed name would match only elements that have no namespace.
                System.Xml.XmlNamespaceManager IXRetailNamespaceManager = new System.Xml.XmlNamespaceManager(this.XmlDoc.NameTable);
                IXRetailNamespaceManager.AddNamespace("retail", IXRetailNamespace);

                // Common fields are reset on every call so that values from an earlier message do
                // not leak in. WorkstationID is reset too, which replaces the constructor value
                // used by later requests with "0" or the incoming attribute.
                this.CardServiceResponseOverallResult = "";
                this.ReceiptCopies = 0;
                this.RequestSignature = false;
                this.RequestIdentification = null;
                this.RequestMerchantSignature = null;
                this.RelatedRequestType = "";
                this.RequestID = "0";
                this.WorkstationID = "0";
                this.RequestType = "";

                // A relative path from the document node, so it matches only a root element named
                // DeviceRequest.
                System.Xml.XmlNode DeviceRequestNode = this.XmlDoc.SelectSingleNode("retail:DeviceRequest", IXRetailNamespaceManager);
                if (DeviceRequestNode != null)
                {
                    this.OutputDeviceType = OutputDeviceTypes.Unknown;
                    messageType = MessageTypes.Unknown;
                    this.DeviceRequestMessage1 = "";
                    this.DeviceRequestMessage2 = "";

                    this.DeviceRequestOutDeviceTarget = "";
                    this.DeviceRequestInDeviceTarget = "";
                    this.InputCommandMinLength = "";
                    this.InputCommandMaxLength = "";
                    this.InputCommandTimeOut = "";
                    this.InputCommandType = "";

                    // The '//' paths search the whole document, not only this node. JournalPrinter
                    // and E-Journal are checked first, and a later CashierDisplay or Printer match
                    // overwrites the target and device type. For example, a request with both
                    // E-Journal and Printer outputs ends up as Printer.
                    System.Xml.XmlNodeList JournalPrinterNodes = this.XmlDoc.SelectNodes("//retail:Output[@OutDeviceTarget='JournalPrinter']/retail:TextLine", IXRetailNamespaceManager);
                    if (JournalPrinterNodes != null)
                    {
                        if (JournalPrinterNodes.Count > 0)
                        {
                            this.DeviceRequestOutDeviceTarget = "JournalPrinter";
                            this.OutputDeviceType = OutputDeviceTypes.JournalPrinter;
                            messageType = MessageTypes.DeviceRequestForOutput;
                        }
                    }

                    // This path matches E-Journal child elements rather than TextLine, and a match
                    // here overrides a JournalPrinter match.
                    System.Xml.XmlNodeList eJournalNodes = this.XmlDoc.SelectNodes("//retail:Output[@OutDeviceTarget='E-Journal']/retail:E-Journal", IXRetailNamespaceManager);
                    if (eJournalNodes != null)
                    {
                        if (eJournalNodes.Count > 0)
                        {
                            this.DeviceRequestOutDeviceTarget = "E-Journal";
                            this.OutputDeviceType = OutputDeviceTypes.eJournal;
                            messageType = MessageTypes.DeviceRequestForOutput;
                        }
                    }

                    // Root identifiers are copied only when present; otherwise the "0" and empty
                    // reset values remain.
                    if (DeviceRequestNode.Attributes["RequestID"] != null)
                    {
                        this.RequestID = DeviceRequestNode.Attributes["RequestID"].Value;
                    }
                    if (DeviceRequestNode.Attributes["WorkstationID"] != null)
                    {
                        this.WorkstationID = DeviceRequestNode.Attributes["WorkstationID"].Value;
                    }
                    if (DeviceRequestNode.Attributes["RequestType"] != null)
                    {
                        this.RequestType = DeviceRequestNode.Attributes["RequestType"].Value;
                    }

                    // Only the first Output child is held here, so ReceiptCopies and TicketType
                    // come from it alone. The three signature flags below, by contrast, test every
                    // Output child.
                    System.Xml.XmlNode OutputNode = DeviceRequestNode.SelectSingleNode("retail:Output", IXRetailNamespaceManager);
                    if (OutputNode != null)
                    {
                        // These flags can only become true here. An absent attribute, or any value
                        // other than 'true', leaves the reset value (false or null).
                        if (DeviceRequestNode.SelectNodes("retail:Output[@RequestSignature='true']", IXRetailNamespaceManager).Count > 0)
                        {
                            this.RequestSignature = true;
                        }
                        if (DeviceRequestNode.SelectNodes("retail:Output[@RequestIdentification='true']", IXRetailNamespaceManager).Count > 0)
                        {
                            this.RequestIdentification = true;
                        }
                        if (DeviceRequestNode.SelectNodes("retail:Output[@RequestMerchantSignature='true']", IXRetailNamespaceManager).Count > 0)
                        {
                            this.RequestMerchantSignature = true;
                        }

                        // Convert.ToInt32 throws on non-numeric text. The outer catch then returns
                        // the type set so far, and the display and printer fields stay at their
                        // reset values.
                        if (OutputNode.Attributes["ReceiptCopies"] != null)
                        {
                            this.ReceiptCopies = Convert.ToInt32(OutputNode.Attributes["ReceiptCopies"].Value);
                        }

                        System.Xml.XmlNodeList CashierDisplayNodes = this.XmlDoc.SelectNodes("//retail:Output[@OutDeviceTarget='CashierDisplay']/retail:TextLine", IXRetailNamespaceManager);
                        if (CashierDisplayNodes != null)
                        {
                            if (CashierDisplayNodes.Count > 0)
                            {
                                this.DeviceRequestOutDeviceTarget = "CashierDisplay";
                                this.OutputDeviceType = OutputDeviceTypes.CashierDisplay;
                                messageType = MessageTypes.DeviceRequestForOutput;
                                // The first text line goes to Message1 and the second, if any, to
                                // Message2; further lines are ignored.
                                this.DeviceRequestMessage1 = CashierDisplayNodes[0].InnerText;
                                if (CashierDisplayNodes.Count > 1)
                                {
                                    this.DeviceRequestMessage2 = CashierDisplayNodes[1].InnerText;
                                }
                            }
                        }

                        Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage, checking dccoffer.");

                        // TicketType is read from the first Output's attributes and stays empty
                        // when absent; an error while reading is only logged.
                        string outputTicketType = string.Empty;
                        try
                        {
                            foreach (XmlAttribute item in OutputNode.Attributes)
                            {
                                if (item.Name == "TicketType") { outputTicketType = item.Value; break; }
                            }
                        }
                        catch (Exception err)
                        {
                            Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage, error checking attributes " + err.Message);
                        }
                       

                        // Printer text is appended to Message1 and Message2, so if a
                        // CashierDisplay also matched, the printer lines follow its text.
                        System.Xml.XmlNodeList PrinterNodes = this.XmlDoc.SelectNodes("//retail:Output[@OutDeviceTarget='Printer']/retail:TextLine", IXRetailNamespaceManager);
                        if (PrinterNodes != null)
                        {
                            if (PrinterNodes.Count > 0)
                            {
                                this.DeviceRequestOutDeviceTarget = "Printer";
                                this.OutputDeviceType = OutputDeviceTypes.Printer;
                                messageType = MessageTypes.DeviceRequestForOutput;

                                // A DccOffer ticket type puts a marker at the start of both
                                // messages before the lines are appended. A MerchantReceipt ticket
                                // type does the same, but only when EftDevice.OldPosApp is false.
                                // Any other ticket type adds nothing.
                                if (outputTicketType == "DccOffer")
                                {
                                    Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage, found dccoffer.");
                                    this.DeviceRequestMessage1 = this.DeviceRequestMessage2 = "$DCCOFFER$";
                                }
                                else if (outputTicketType == "MerchantReceipt" && !EftDevice.OldPosApp)
                                {
                                    Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage, print Merchange Receipt.");
                                    this.DeviceRequestMessage1 = this.DeviceRequestMessage2 = "$MERCHANTRECEIPT$";
                                }

                                // Example with two plain lines "A" and "B", no ticket type and no
                                // other output: Message1 ends up "A|B|" and Message2 "AB".
                                foreach (System.Xml.XmlNode PrinterNode in PrinterNodes)
                                {
                                    // Deal with attributes
                                    if (!EftDevice.OldPosApp && PrinterNode.Attributes.Count > 0)
                                    {
                                        // Per-line markers are added only when EftDevice.OldPosApp
                                        // is false and the line has attributes. A value of DOUBLE
                                        // is matched case-insensitively via ToUpper.
                                        bool h = false;
                                        bool w = false;

                                        if (PrinterNode.Attributes["Height"] != null && PrinterNode.Attributes["Height"].Value.ToUpper() == "DOUBLE")
                                        {
                                            h = true;
                                        }

                                        // Width is accepted under both the lowercase and the
                                        // capitalised attribute name; either one sets w.
                                        if (PrinterNode.Attributes["width"] != null && PrinterNode.Attributes["width"].Value.ToUpper() == "DOUBLE")
                                        {
                                            w = true;
                                        }

                                        if (PrinterNode.Attributes["Width"] != null && PrinterNode.Attributes["Width"].Value.ToUpper() == "DOUBLE")
                                        {
                                            w = true;
                                        }

                                        // Each qualifying line gets at most one marker prefixed:
                                        // one for double height and width together, another for
                                        // height alone, and a third for width alone. Message2
                                        // never gets markers.
                                        if (h && w)
                                            this.DeviceRequestMessage1 += "$[07]$";
                                        else if (h)
                                            this.DeviceRequestMessage1 += "$[02]$";
                                        else if (w)
                                            this.DeviceRequestMessage1 += "$[01]$";
                                    }

                                    // Every line in Message1 ends with '|', including the last.
                                    this.DeviceRequestMessage1 += PrinterNode.InnerText + "|";
                                    this.DeviceRequestMessage2 += PrinterNode.InnerText;
                                }
                            }
                        }
                    }

                    // An Input child upgrades a matched output to DeviceRequestForInputOutput.
                    // Otherwise the type becomes DeviceRequestForInput, even when an Output
                    // element exists but matched no known target.
                    System.Xml.XmlNode InputNode = DeviceRequestNode.SelectSingleNode("retail:Input", IXRetailNamespaceManager);
                    if (InputNode != null)
                    {
                        if (messageType == MessageTypes.DeviceRequestForOutput)
                        {
                            messageType = MessageTypes.DeviceRequestForInputOutput;
                        }
                        else
                        {
                            messageType = MessageTypes.DeviceRequestForInput;
                        }

                        // Only a Command under an Input targeting CashierKeyboard is read,
                        // searched document-wide; other input targets leave the command fields
                        // empty.
                        System.Xml.XmlNode InputNumberNode = this.XmlDoc.SelectSingleNode("//retail:Input[@InDeviceTarget='CashierKeyboard']/retail:Command", IXRetailNamespaceManager);
                        if (InputNumberNode != null)
                        {
                            // The command text must equal GetDecimals or GetMenu exactly. Anything
                            // else leaves InputCommandType empty, while the length and timeout
                            // attributes are still copied.
                            if (InputNumberNode.InnerText == "GetDecimals")
                            {
                                this.InputCommandType = "GetDecimals";
                            }

                            if (InputNumberNode.InnerText == "GetMenu")
                            {
                                this.InputCommandType = "GetMenu";
                            }

                            if (InputNumberNode.Attributes["MinLength"] != null)
                            {
                                this.InputCommandMinLength = InputNumberNode.Attributes["MinLength"].Value;
                            }
                            if (InputNumberNode.Attributes["MaxLength"] != null)
                            {
                                this.InputCommandMaxLength = InputNumberNode.Attributes["MaxLength"].Value;
                            }
                            if (InputNumberNode.Attributes["TimeOut"] != null)
                            {
                                this.InputCommandTimeOut = InputNumberNode.Attributes["TimeOut"].Value;
                            }
                        }
                    }
                }

                // Matches only a root named CardServiceResponse. The result defaults to "Failure"
                // and is replaced only by an OverallResult attribute.
                System.Xml.XmlNode CardServiceResponseNode = this.XmlDoc.SelectSingleNode("retail:CardServiceResponse", IXRetailNamespaceManager);
                if (CardServiceResponseNode != null)
                {
                    messageType = MessageTypes.CardServiceResponse;
                    this.CardServiceResponseOverallResult = "Failure";
                    this.CardCircuit = "";
                    this.ApprovalCode = "";
                    // IsRepeastLastMessage is reset only in this branch, so after a DeviceRequest
                    // or ServiceResponse it keeps its last value.
                    this.IsRepeastLastMessage = false;

                    System.Xml.XmlNode RelatedMessageNode = null;
                    if (CardServiceResponseNode.Attributes["RequestType"] != null)
                    {
                        if (CardServiceResponseNode.Attributes["RequestType"].Value == "RepeatLastMessage")
                        {
                            this.IsRepeastLastMessage = true;
                            // If OriginalHeader or either of its attributes is missing, the
                            // exception is caught and logged. IsRepeastLastMessage is already
                            // true, and the two RepeatLastMessage fields keep their earlier
                            // values.
                            RelatedMessageNode = CardServiceResponseNode.SelectSingleNode("retail:OriginalHeader", IXRetailNamespaceManager);

                            try
                            {
                                this.RepeatLastMessageOriginalRequestID = RelatedMessageNode.Attributes["RequestID"].Value;
                                this.RepeatLastMessageResult = RelatedMessageNode.Attributes["OverallResult"].Value;
                            }
                            catch(Exception e)
                            {
                                Utils.PosDevice.DeviceLoggerStatic(string.Format(" CCV.ParseMessage RepeatLastMessage error {0}", e.Message));
                            }
                        }
                    }

                    // OverallResult and the identifiers are read after the RepeatLastMessage
                    // check. The RequestType stored here is therefore "RepeatLastMessage" for such
                    // responses, not the type of the original request.
                    if (CardServiceResponseNode.Attributes["OverallResult"] != null)
                    {
                        this.CardServiceResponseOverallResult = CardServiceResponseNode.Attributes["OverallResult"].Value;
                    }
                    if (CardServiceResponseNode.Attributes["RequestType"] != null)
                    {
                        this.RequestType = CardServiceResponseNode.Attributes["RequestType"].Value;
                    }
                    if (CardServiceResponseNode.Attributes["WorkstationID"] != null)
                    {
                        this.WorkstationID = CardServiceResponseNode.Attributes["WorkstationID"].Value;
                    }
                    if (CardServiceResponseNode.Attributes["RequestID"] != null)
                    {
                        this.RequestID = CardServiceResponseNode.Attributes["RequestID"].Value;
                    }

                    // Without a Tender element, TipAmount is not touched and keeps its value from
                    // an earlier parse, while CardCircuit and ApprovalCode stay at their empty
                    // reset values.
                    System.Xml.XmlNode TenderNode = CardServiceResponseNode.SelectSingleNode("retail:Tender", IXRetailNamespaceManager);
                    if (TenderNode != null)
                    {
      
                        System.Xml.XmlNode AcceptedAmountNode = TenderNode.SelectSingleNode("retail:TotalAmount", IXRetailNamespaceManager);
                        if (AcceptedAmountNode != null)
                        {
                            try
                            {
                                Utils.PosDevice.DeviceLoggerStatic(string.Format("Amount found {0}", AcceptedAmountNode.InnerText));
                                // A NumberFormatInfo with '.' as the decimal separator makes
                                // parsing of the amount independent of the machine's current
                                // culture.
                                System.Globalization.NumberFormatInfo provider = new System.Globalization.NumberFormatInfo();
                                provider.CurrencyDecimalSeparator = ".";
                                provider.NumberDecimalSeparator = ".";

                                decimal newAmount = decimal.Parse(AcceptedAmountNode.InnerText, provider);
                                // Example: with OriginalPaymentAmount 10.00 and TotalAmount
                                // "12.50", TipAmount becomes 2.50. If OriginalPaymentAmount was
                                // never set, it is 0 and the whole accepted amount becomes the
                                // tip; a lower accepted amount gives a negative value.
                                TipAmount = (newAmount - OriginalPaymentAmount);
                            }
                            catch
                            {
                                // Any parse failure, including empty text, gives a zero tip
                                // instead of reaching the outer catch.
                                this.TipAmount = 0;
                            }
                        }
                        else
                        {
                            this.TipAmount = 0;
                        }

                        // Authorisation attributes override values set earlier. RequestSignature,
                        // RequestIdentification and RequestMerchantSignature become true only for
                        // the exact text "true", and false for any other value that is present.
                        System.Xml.XmlNode AuthorisationNode = TenderNode.SelectSingleNode("retail:Authorisation", IXRetailNamespaceManager);
                        if (AuthorisationNode != null)
                        {
                            Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage:cardserviceresponse, retail:Authorization present.");
                            if (AuthorisationNode.Attributes["CardCircuit"] != null)
                            {
                                this.CardCircuit = AuthorisationNode.Attributes["CardCircuit"].Value;
                            }
                            if (AuthorisationNode.Attributes["ApprovalCode"] != null)
                            {
                                this.ApprovalCode = AuthorisationNode.Attributes["ApprovalCode"].Value;
                            }
                            if (AuthorisationNode.Attributes["RequestSignature"] != null)
                            {
                                this.RequestSignature = (AuthorisationNode.Attributes["RequestSignature"].Value == "true");
                            }
                            if (AuthorisationNode.Attributes["RequestIdentification"] != null)
                            {
                                this.RequestIdentification = (AuthorisationNode.Attributes["RequestIdentification"].Value == "true");
                            }
                            if (AuthorisationNode.Attributes["ReceiptCopies"] != null)
                            {
                                // Non-numeric ReceiptCopies throws to the outer catch. The method
                                // still returns CardServiceResponse, but the remaining attributes
                                // and the Terminal element are not read.
                                this.ReceiptCopies = Convert.ToInt32(AuthorisationNode.Attributes["ReceiptCopies"].Value);
                            }
                            if (AuthorisationNode.Attributes["RequestMerchantSignature"] != null)
                            {
                                this.RequestMerchantSignature = (AuthorisationNode.Attributes["RequestMerchantSignature"].Value == "true");
                            }
                            if (AuthorisationNode.Attributes["RelatedRequestType"] != null)
                            {
                                this.RelatedRequestType = AuthorisationNode.Attributes["RelatedRequestType"].Value;
                            }
                        }
                        else
                        {
                            Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage, no authorization.");
                        }
                    }
                    else
                    {
                        Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage, cardserviceresponse, no tender element.");
                    }

                    System.Xml.XmlNode TerminalNode = CardServiceResponseNode.SelectSingleNode("retail:Terminal", IXRetailNamespaceManager);
                    if (TerminalNode != null)
                    {
                        if (TerminalNode.Attributes["TerminalID"] != null)
                        {
                            this.TerminalID = TerminalNode.Attributes["TerminalID"].Value;
                        }
                        if (TerminalNode.Attributes["TerminalBatch"] != null)
                        {
                            this.TerminalBatch = TerminalNode.Attributes["TerminalBatch"].Value;
                        }
                        if (TerminalNode.Attributes["STAN"] != null)
                        {
                            this.STAN = TerminalNode.Attributes["STAN"].Value;
                        }

                    }
                    else
                    {
                        Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage, cardserviceresponse, no terminal element.");
                    }



                }

                // Matches only a root named ServiceResponse. It stores its result in
                // CardServiceResponseOverallResult, with the same "Failure" default, and never
                // touches the Tender or Terminal fields.
                System.Xml.XmlNode ServiceResponseNode = this.XmlDoc.SelectSingleNode("retail:ServiceResponse", IXRetailNamespaceManager);
                if (ServiceResponseNode != null)
                {
                    messageType = MessageTypes.ServiceResponse;
                    this.CardServiceResponseOverallResult = "Failure";
                    if (ServiceResponseNode.Attributes["OverallResult"] != null)
                    {
                        Utils.PosDevice.DeviceLoggerStatic("  CCVXMLCTAP:Parsemessage:serviceresponse, OverallResult present.");
                        this.CardServiceResponseOverallResult = ServiceResponseNode.Attributes["OverallResult"].Value;
                    }
                    if (ServiceResponseNode.Attributes["RequestType"] != null)
                    {
                        this.RequestType = ServiceResponseNode.Attributes["RequestType"].Value;
                    }
                    if (ServiceResponseNode.Attributes["WorkstationID"] != null)
                    {
                        this.WorkstationID = ServiceResponseNode.Attributes["WorkstationID"].Value;
                    }
                    if (ServiceResponseNode.Attributes["RequestID"] != null)
                    {
                        this.RequestID = ServiceResponseNode.Attributes["RequestID"].Value;
                    }
                }

            }
            catch (System.Xml.XPath.XPathException XPathEx)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:Parsemessage xpathexception '{0}'.", XPathEx.Message));
            }
            catch (System.Xml.XmlException XmlEx)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:Parsemessage xmlexception '{0}'.", XmlEx.Message));
            }
            catch (Exception Exception)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:Parsemessage exception '{0}'.", Exception.Message));
            }
            // Unknown unless a branch above set a type; after a caught exception, this is whatever
            // type had been set before it.
            return messageType;
        }

        /// <summary>
        /// Builds the Output reply as a string instead of into XmlDoc, so XmlDoc keeps the last
        /// parsed request. WorkstationID is the field, which after ParseMessage holds the request's
        /// value or "0".
        /// </summary>
        public string CreateDeviceResponseForOutput(string DeviceRequestID, string OutDeviceTarget, string OutResult, string OverallResult)
        {
            // Values are concatenated verbatim inside single-quoted attributes, with no escaping.
            // Example: workstation "POS1", ID "5", target Printer and both results Success give
            // <DeviceResponse WorkstationID='POS1' RequestType='Output' RequestID='5'
            // OverallResult='Success' xmlns=...><Output OutDeviceTarget='Printer'
            // OutResult='Success'/></DeviceResponse>.
            string Xml = "<?xml version='1.0' encoding='utf-8'?>" +
                 "<DeviceResponse WorkstationID='" + this.WorkstationID + "' RequestType='Output' RequestID='" + DeviceRequestID + "' OverallResult='" + OverallResult + "' xmlns='" + IXRetailNamespace + "'>" +
                 "<Output OutDeviceTarget='" + OutDeviceTarget + "' OutResult='" + OutResult + "'/>" +
                 "</DeviceResponse>";

            return Xml;
        }

        /// <summary>
        /// Builds the Input reply into XmlDoc and returns true, or logs the exception and returns
        /// false. The WorkstationID parameter hides the field, so the value passed in is written
        /// rather than the one from ParseMessage.
        /// </summary>
        public bool CreateDeviceResponseForInput(string WorkstationID, string DeviceRequestID, string InDeviceTarget, string InRequestResult, string InRequestValue, string OverallResult)
        {
            try
            {
                this.XmlDoc = new XmlDocument();
                this.XmlDoc.AppendChild(this.XmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null));

                XmlNode Root = this.XmlDoc.AppendChild(this.XmlDoc.CreateElement("DeviceResponse", IXRetailNamespace));

                XmlAttribute XMLAttribute = this.XmlDoc.CreateAttribute("WorkstationID");
                XMLAttribute.Value = WorkstationID;
                Root.Attributes.Append(XMLAttribute);

                XMLAttribute = this.XmlDoc.CreateAttribute("RequestID");
                XMLAttribute.Value = DeviceRequestID;
                Root.Attributes.Append(XMLAttribute);

                XMLAttribute = this.XmlDoc.CreateAttribute("RequestType");
                XMLAttribute.Value = "Input";
                Root.Attributes.Append(XMLAttribute);

                XMLAttribute = this.XmlDoc.CreateAttribute("OverallResult");
                XMLAttribute.Value = OverallResult;
                Root.Attributes.Append(XMLAttribute);

                XmlNode InputElement = Root.AppendChild(this.XmlDoc.CreateElement("Input", IXRetailNamespace));

                XMLAttribute = this.XmlDoc.CreateAttribute("InDeviceTarget");
                XMLAttribute.Value = InDeviceTarget;
                InputElement.Attributes.Append(XMLAttribute);

                XMLAttribute = this.XmlDoc.CreateAttribute("InResult");
                XMLAttribute.Value = InRequestResult;
                InputElement.Attributes.Append(XMLAttribute);

                // The entered value always goes into an InNumber attribute of InputValue, whatever
                // command produced it, including a GetMenu choice.
                XmlNode InputValueNode = InputElement.AppendChild(this.XmlDoc.CreateElement("InputValue", IXRetailNamespace));

                XMLAttribute = this.XmlDoc.CreateAttribute("InNumber");
                XMLAttribute.Value = InRequestValue;
                InputValueNode.Attributes.Append(XMLAttribute);

                // The caller takes the finished reply from XmlDoc.
                return true;

            }
            catch (System.Xml.XmlException XmlEx)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:CreateDeviceResponseForInput xmlexception '{0}'.", XmlEx.Message));
            }
            catch (Exception Exception)
            {
                Utils.PosDevice.DeviceLoggerStatic(String.Format("  CCVXMLCTAP:CreateDeviceResponseForInput exception '{0}'.", Exception.Message));
            }
            return false;
        }
    }
}
