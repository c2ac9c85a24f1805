namespace CaltaVo.PosMessages
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("reversalRequest", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class ReversalRequest
    {

        private string posIdField;

        private string additionalMerchantDataField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string posId
        {
            get
            {
                return this.posIdField;
            }
            set
            {
                this.posIdField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string additionalMerchantData
        {
            get
            {
                return this.additionalMerchantDataField;
            }
            set
            {
                this.additionalMerchantDataField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.elbera.com/pos")]
    [System.Xml.Serialization.XmlRootAttribute("reversalResponse", Namespace = "http://www.elbera.com/pos", IsNullable = false)]
    public class ReversalResponse
    {

        private string ep2TrmIdField;

        private uint ep2TrxSeqCntField;

        private uint ep2TrxSeqCntOrigTrxField;

        private byte ep2TrxTypeExtOrigTrxField;

        private ulong amountRevField;

        private CurrencyType amountRevCurrField;

        private string cardNumberField;

        private ushort cardSeqNumberField;

        private bool cardSeqNumberFieldSpecified;

        private string cardExpDateField;

        private string cardAppLabelField;

        private string cardAppIdField;

        private string transactionTimeField;

        private string acquirerIdField;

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
        public uint ep2TrxSeqCntOrigTrx
        {
            get
            {
                return this.ep2TrxSeqCntOrigTrxField;
            }
            set
            {
                this.ep2TrxSeqCntOrigTrxField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public byte ep2TrxTypeExtOrigTrx
        {
            get
            {
                return this.ep2TrxTypeExtOrigTrxField;
            }
            set
            {
                this.ep2TrxTypeExtOrigTrxField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ulong amountRev
        {
            get
            {
                return this.amountRevField;
            }
            set
            {
                this.amountRevField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public CurrencyType amountRevCurr
        {
            get
            {
                return this.amountRevCurrField;
            }
            set
            {
                this.amountRevCurrField = value;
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
    }


}
