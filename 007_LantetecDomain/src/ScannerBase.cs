/*
 * Abstract barcode scanner base that keeps the last barcode and type, an enabled flag and a prefix
 * table mapping a leading string to a barcode type. ProcessPrefixes builds that table from a
 * parameter string. ParseBarcode strips the first matching prefix and sets the type, logging the
 * barcode through BarcodeEncryption.EncryptForLog. TriggerScanEvent passes the result to
 * BarcodeScannedEvent subscribers, replacing the type for long codes that look like boarding
 * cards. OpenDevice here always reports DeviceNotFound, so a working scanner must override it.
 */
using System;

namespace Lantetec.Domain.Utils
{
    public abstract class ScannerBase : PosDevice
    {
        public enum BarcodeTypes
        {
            UNKNOWN = 0,
            EAN8 = 1,
            EAN13 = 2,
            CODEBAR = 3,
            CODE39 = 4,
            INTERLEAVED = 5,
            BOARDINGCARD = 6,
            CODE128 = 7,
            UPCE = 8,
            UPCA = 9,
            EAN8ADD = 10,
            EAN13ADD = 11,
            UPCEADD = 12,
            UPCAADD = 13,
            PDF417 = 14,
            INTERLEAVED25 = 15
        }

        protected string lastBarcode;
        protected BarcodeTypes lastBarcodeType;
        protected bool deviceEnabled;

        /// <summary>
        /// Null until ProcessPrefixes finds at least one valid entry; while null, ParseBarcode
        /// skips prefix matching.
        /// </summary>
        protected PrefixType[] PrefixArray;

        protected struct PrefixType
        {
            public string Prefix;
            public BarcodeTypes Type;
        }

        public event BarcodeScannedEventHandler BarcodeScannedEvent;
        public ScannerBase() : base()
        {
            lastBarcode = "";
            deviceEnabled = false;
            lastBarcodeType = BarcodeTypes.UNKNOWN;
            PrefixArray = null;
        }
        protected void ProcessPrefixes(string Parameter)
        {
            // An empty or null parameter leaves the existing table untouched.
            if (string.IsNullOrEmpty(Parameter)) { return; }
            try
            {
                string[] Prefixes = SplitParameters(Parameter);
                // There is room for 25 prefixes. A 26th valid entry throws
                // IndexOutOfRangeException, which the catch logs, and the previous table stays in
                // place.
                PrefixType[] tmpArray = new PrefixType[25];
                int counter = 0;

                foreach (string prefix in Prefixes)
                {
                    // Only '#prefix:TYPE' entries count: '#99:EAN13' maps '99' to EAN13. Entries
                    // without a leading '#' or a later ':' are ignored. '#:EAN8' yields an empty
                    // prefix that matches every non-empty barcode. An empty entry throws here and
                    // aborts the whole parse.
                    if (prefix.Substring(0, 1) == "#")
                    {
                        int index = prefix.IndexOf(":");
                        if (index > 0)
                        {
                            string pre = prefix.Substring(1, index - 1);
                            string type = prefix.Substring(index + 1, prefix.Length - index - 1);
                            tmpArray[counter] = new PrefixType();
                            tmpArray[counter].Prefix = pre;
                            DeviceLogger(string.Format("Barcode prefix: {0} is type {1}", pre, type));
                            // Names must match exactly in upper case, and INTERLEAVED is not
                            // accepted. An unknown name is logged, and continue skips to the next
                            // entry without advancing counter, so the next valid entry overwrites
                            // that slot.
                            switch (type)
                            {
                                case "UNKNOWN":
                                    tmpArray[counter].Type = BarcodeTypes.UNKNOWN;
                                    break;
                                case "EAN8":
                                    tmpArray[counter].Type = BarcodeTypes.EAN8;
                                    break;
                                case "EAN13":
                                    tmpArray[counter].Type = BarcodeTypes.EAN13;
                                    break;
                                case "EAN8ADD":
                                    tmpArray[counter].Type = BarcodeTypes.EAN8ADD;
                                    break;
                                case "EAN13ADD":
                                    tmpArray[counter].Type = BarcodeTypes.EAN13ADD;
                                    break;
                                case "UPCA":
                                    tmpArray[counter].Type = BarcodeTypes.UPCA;
                                    break;
                                case "UPCE":
                                    tmpArray[counter].Type = BarcodeTypes.UPCE;
                                    break;
                                case "UPCAADD":
                                    tmpArray[counter].Type = BarcodeTypes.UPCAADD;
                                    break;
                                case "UPCEADD":
                                    tmpArray[counter].Type = BarcodeTypes.UPCEADD;
                                    break;
                                case "CODE39":
                                    tmpArray[counter].Type = BarcodeTypes.CODE39;
                                    break;
                                case "CODE128":
                                    tmpArray[counter].Type = BarcodeTypes.CODE128;
                                    break;
                                case "CODEBAR":
                                    tmpArray[counter].Type = BarcodeTypes.CODEBAR;
                                    break;
                                case "PDF417":
                                    tmpArray[counter].Type = BarcodeTypes.PDF417;
                                    break;
                                case "BOARDINGCARD":
                                    tmpArray[counter].Type = BarcodeTypes.BOARDINGCARD;
                                    break;
                                case "INTERLEAVED25":
                                    tmpArray[counter].Type = BarcodeTypes.INTERLEAVED25;
                                    break;

                                default:
                                    DeviceLogger("Invalid barcode type: " + type);
                                    continue;
                            }
                            counter++;
                        }
                    }
                }
                // When no entry is valid, any previous table is kept.
                if (counter > 0)
                {
                    PrefixArray = new PrefixType[counter];
                    for (int n = 0; n < counter; n++)
                    {
                        PrefixArray[n] = tmpArray[n];
                    }
                }
                tmpArray = null;
            }
            catch (Exception e)
            {
                DeviceLogger(string.Format("Error in parsing barcode prefixes {0}", e.Message));
            }
        }

        protected void ParseBarcode(ref string Barcode, ref BarcodeTypes Type)
        {
            // The log text is built before the prefix is removed, so it covers the full scan as
            // EncryptForLog returns it.
            string log = string.Format("Barcode scanned: {0}", BarcodeEncryption.EncryptForLog(Barcode));

            if (PrefixArray != null)
            {
                for (int counter = 0; counter < PrefixArray.Length; counter++)
                {
                    string prefix = PrefixArray[counter].Prefix;
                    // Prefixes are tried in configured order and the first match wins. The barcode
                    // must be longer than the prefix, so a scan equal to a prefix is left alone.
                    // With prefix '99' mapped to EAN13, '991234' becomes '1234' of type EAN13.
                    if (Barcode.Length > prefix.Length &&
                        Barcode.Substring(0, prefix.Length) == prefix)
                    {
                        Barcode = Barcode.Substring(prefix.Length, Barcode.Length - prefix.Length);
                        Type = PrefixArray[counter].Type;
                        log += string.Format(" type = {0}", Type);
                        DeviceLogger(log);
                        return;
                    }
                }
            }
            // Without a match, Barcode and Type keep the values the caller passed in.
            DeviceLogger(log);
        }

        public override DeviceError OpenDevice(string DeviceName, string LogicalName, string Parameters)
        {
            return DeviceError.DeviceNotFound;
        }

        public override void CloseDevice()
        {
        }

        public bool DeviceEnabled
        {
            get { return deviceEnabled; }
            set { deviceEnabled = value; }
        }

        public string LastBarcode
        {
            get { return lastBarcode; }
        }

        public BarcodeTypes LastBarcodeType
        {
            get { return lastBarcodeType; }
        }


        protected bool IsBoardingcardBarcode(string Barcode)
        {
            if (string.IsNullOrEmpty(Barcode)) { return false; }
            // A code longer than 40 characters starting with 'M' or 'S' counts as a boarding card:
            // 41 characters starting with 'M' qualifies, 40 does not.
            if (Barcode.Length > 40)
            {
                if (Barcode[0] == 'M' || Barcode[0] == 'S')
                {
                    return true;
                }
            }
            return false;
        }
        protected void TriggerScanEvent(BarcodeTypes type, string Barcode)
        {
            if (BarcodeScannedEvent != null)
            {
                // The boarding-card test overrides any type the caller passed, including one set
                // from a prefix. lastBarcode and lastBarcodeType are not updated here, and nothing
                // is raised without subscribers.
                if (IsBoardingcardBarcode(Barcode))
                {
                    BarcodeScannedEvent(this, Barcode, BarcodeTypes.BOARDINGCARD);
                }
                else
                    BarcodeScannedEvent(this, Barcode, type);
            }
        }
    }

}
