namespace CaltaVo.PosMessages
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("financialTrxResponse", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class FinancialTrxResponse
    {
        private string ep2AuthResponseCodeField;

        private ushort ep2AuthResultField;

        private string ep2AuthCodeField;

        private string ep2TrmIdField;

        private uint ep2TrxSeqCntField;

        private byte trxResultField;

        private ulong amountAuthField;

        private CurrencyType amountAuthCurrField;

        private ulong amountTipField;

        private bool amountTipFieldSpecified;

        private ulong transactionRefNumberField;

        private bool transactionRefNumberFieldSpecified;

        private string cardNumberField;

        private ushort cardSeqNumberField;

        private bool cardSeqNumberFieldSpecified;

        private string cardExpDateField;

        private string cardAppLabelField;

        private string cardAppIdField;

        private string transactionTimeField;

        private string acquirerIdField;

        private ulong dccTrxAmountField;

        private bool dccTrxAmountFieldSpecified;

        private CurrencyType dccTrxAmountCurrField;

        private bool dccTrxAmountCurrFieldSpecified;

        private ushort cvmField;

        private bool cvmFieldSpecified;

        private ulong amountRemainingField;

        private bool amountRemainingFieldSpecified;

        private byte partialApprovalFlagField;

        private bool partialApprovalFlagFieldSpecified;

        private string accardaClubCodeField;

        private byte[] accardaPanField;

        private string accardaExpDateField;

        private byte brCodeField;

        private bool brCodeFieldSpecified;

        private uint trxSyncNumberField;

        private bool trxSyncNumberFieldSpecified;

        private byte[] panTokenField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ep2AuthResponseCode
        {
            get
            {
                return this.ep2AuthResponseCodeField;
            }
            set
            {
                this.ep2AuthResponseCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort ep2AuthResult
        {
            get
            {
                return this.ep2AuthResultField;
            }
            set
            {
                this.ep2AuthResultField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ep2AuthCode
        {
            get
            {
                return this.ep2AuthCodeField;
            }
            set
            {
                this.ep2AuthCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ep2TrmId
        {
            get
            {
                return this.ep2TrmIdField;
            }
            set
            {
                this.ep2TrmIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public uint ep2TrxSeqCnt
        {
            get
            {
                return this.ep2TrxSeqCntField;
            }
            set
            {
                this.ep2TrxSeqCntField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte trxResult
        {
            get
            {
                return this.trxResultField;
            }
            set
            {
                this.trxResultField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong amountAuth
        {
            get
            {
                return this.amountAuthField;
            }
            set
            {
                this.amountAuthField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CurrencyType amountAuthCurr
        {
            get
            {
                return this.amountAuthCurrField;
            }
            set
            {
                this.amountAuthCurrField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong amountTip
        {
            get
            {
                return this.amountTipField;
            }
            set
            {
                this.amountTipField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountTipSpecified
        {
            get
            {
                return this.amountTipFieldSpecified;
            }
            set
            {
                this.amountTipFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ulong transactionRefNumber
        {
            get
            {
                return this.transactionRefNumberField;
            }
            set
            {
                this.transactionRefNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transactionRefNumberStringSpecified
        {
            get => transactionRefNumberSpecified;
            set => transactionRefNumberSpecified = value;
        }

        [System.Xml.Serialization.XmlElement("transactionRefNumber", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string transactionRefNumberString
        {
            get => transactionRefNumber.ToString();
            set => transactionRefNumber = ulong.TryParse(value, out var currvalue) ? currvalue : 0;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transactionRefNumberSpecified
        {
            get
            {
                return this.transactionRefNumberFieldSpecified;
            }
            set
            {
                this.transactionRefNumberFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cardNumber
        {
            get
            {
                return this.cardNumberField;
            }
            set
            {
                this.cardNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort cardSeqNumber
        {
            get
            {
                return this.cardSeqNumberField;
            }
            set
            {
                this.cardSeqNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cardSeqNumberSpecified
        {
            get
            {
                return this.cardSeqNumberFieldSpecified;
            }
            set
            {
                this.cardSeqNumberFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cardExpDate
        {
            get
            {
                return this.cardExpDateField;
            }
            set
            {
                this.cardExpDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cardAppLabel
        {
            get
            {
                return this.cardAppLabelField;
            }
            set
            {
                this.cardAppLabelField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string cardAppId
        {
            get
            {
                return this.cardAppIdField;
            }
            set
            {
                this.cardAppIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string transactionTime
        {
            get
            {
                return this.transactionTimeField;
            }
            set
            {
                this.transactionTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string acquirerId
        {
            get
            {
                return this.acquirerIdField;
            }
            set
            {
                this.acquirerIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ulong dccTrxAmount
        {
            get
            {
                return this.dccTrxAmountField;
            }
            set
            {
                this.dccTrxAmountField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dccTrxAmountStringSpecified
        {
            get => dccTrxAmountSpecified;
            set => dccTrxAmountSpecified = value;
        }

        [System.Xml.Serialization.XmlElement("dccTrxAmount", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dccTrxAmountString
        {
            get => dccTrxAmount.ToString();
            set => dccTrxAmount = ulong.TryParse(value, out var currvalue) ? currvalue : 0;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dccTrxAmountSpecified
        {
            get
            {
                return this.dccTrxAmountFieldSpecified;
            }
            set
            {
                this.dccTrxAmountFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public CurrencyType dccTrxAmountCurr
        {
            get
            {
                return this.dccTrxAmountCurrField;
            }
            set
            {
                this.dccTrxAmountCurrField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dccTrxAmountCurrStringSpecified
        {
            get => dccTrxAmountCurrSpecified;
            set => dccTrxAmountCurrSpecified = value;
        }

        [System.Xml.Serialization.XmlElement("dccTrxAmountCurr", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dccTrxAmountCurrString
        {
            get => dccTrxAmountCurr.ToString();
            set => dccTrxAmountCurr = System.Enum.TryParse<CurrencyType>(value, out var currvalue) ? currvalue : default(CurrencyType);
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dccTrxAmountCurrSpecified
        {
            get
            {
                return this.dccTrxAmountCurrFieldSpecified;
            }
            set
            {
                this.dccTrxAmountCurrFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ushort cvm
        {
            get
            {
                return this.cvmField;
            }
            set
            {
                this.cvmField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cvmSpecified
        {
            get
            {
                return this.cvmFieldSpecified;
            }
            set
            {
                this.cvmFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ulong amountRemaining
        {
            get
            {
                return this.amountRemainingField;
            }
            set
            {
                this.amountRemainingField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountRemainingStringSpecified
        {
            get => amountRemainingSpecified;
            set => amountRemainingSpecified = value;
        }

        [System.Xml.Serialization.XmlElement("amountRemaining", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string amountRemainingString
        {
            get => amountRemaining.ToString();
            set => amountRemaining = ulong.TryParse(value, out var currvalue) ? currvalue : 0;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool amountRemainingSpecified
        {
            get
            {
                return this.amountRemainingFieldSpecified;
            }
            set
            {
                this.amountRemainingFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte partialApprovalFlag
        {
            get
            {
                return this.partialApprovalFlagField;
            }
            set
            {
                this.partialApprovalFlagField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool partialApprovalFlagSpecified
        {
            get
            {
                return this.partialApprovalFlagFieldSpecified;
            }
            set
            {
                this.partialApprovalFlagFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string accardaClubCode
        {
            get
            {
                return this.accardaClubCodeField;
            }
            set
            {
                this.accardaClubCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, DataType = "base64Binary")]
        public byte[] accardaPan
        {
            get
            {
                return this.accardaPanField;
            }
            set
            {
                this.accardaPanField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string accardaExpDate
        {
            get
            {
                return this.accardaExpDateField;
            }
            set
            {
                this.accardaExpDateField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte brCode
        {
            get
            {
                return this.brCodeField;
            }
            set
            {
                this.brCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool brCodeSpecified
        {
            get
            {
                return this.brCodeFieldSpecified;
            }
            set
            {
                this.brCodeFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public uint trxSyncNumber
        {
            get
            {
                return this.trxSyncNumberField;
            }
            set
            {
                this.trxSyncNumberField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool trxSyncNumberStringSpecified
        {
            get => trxSyncNumberSpecified;
            set => trxSyncNumberSpecified = value;
        }

        [System.Xml.Serialization.XmlElement("trxSyncNumber", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string trxSyncNumberString
        {
            get => trxSyncNumber.ToString();
            set => trxSyncNumber = uint.TryParse(value, out var currvalue) ? currvalue : 0;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool trxSyncNumberSpecified
        {
            get
            {
                return this.trxSyncNumberFieldSpecified;
            }
            set
            {
                this.trxSyncNumberFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, DataType = "base64Binary")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public byte[] panToken
        {
            get
            {
                return this.panTokenField;
            }
            set
            {
                this.panTokenField = value;
            }
        }
    }


}
