/*
 * Gathers the settings a receipt printer needs for one ticket, such as print width, currency, VAT
 * use, cash-count modes, logo and header and footer lines. It also supplies translated receipt
 * labels. The public constructor stores every value and then rewrites placeholder tokens in the
 * header and footer text lines, using the ticket's own fields and a "*** Sale ***" or "*** Refund
 * ***" banner. Translate looks labels up in a static table keyed by two-letter language code and
 * falls back to English. ForKitchenPrint builds a reduced instance through the private constructor
 * and skips the placeholder step entirely.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alvono.Base.Base.Enums;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PrintObjects;
using Alvono.Base.Common.Enums;

namespace Alvono.Base.Base.Utils.ReceiptObjects
{
    /// <summary>
    /// Instances are read-only to callers; the only mutation after construction is the in-place
    /// rewrite of the header and footer line objects during the constructor.
    /// </summary>
    public class ReceiptInfo
    {
        public const int DEFAULT_FONT_SIZE = 22;
        /// <summary>
        /// Reached only through ForKitchenPrint, so every property that factory does not set keeps
        /// its default. PrintWidthInChars stays 0 rather than 32, and Header and Footer stay null.
        /// </summary>
        private ReceiptInfo() { }

        public ReceiptInfo(Alvono.Base.PosTicket.Base.PosTicket posTicket, long locationNumber, string locationName, int printWidthInChars, string currencyShortName, string countryISOCode, string barcodeText, bool askCustomerInfo, string companyName, int shiftId, bool useVat, EnforceEnterAmountEnum enforceEnterAmount, CashcountEntryEnum cashcountEntry, CashcountModeEnum cashcountMode, bool printRemarkArea, byte[] logoContent, List<PrintLineBase> header, List<PrintLineBase> footer, ReceiptBarcodeEnum receiptBarcodeMode, OrderNumberPrintingEnum orderNumberPrinting, string languageCode = null)
        {
            PosTicket = posTicket;
            LocationNumber = locationNumber;
            LocationName = locationName;
            // A width of 0 falls back to 32 characters, so 0 gives 32 and 48 stays 48; any other
            // value, including negatives, is kept as given.
            PrintWidthInChars = (printWidthInChars == 0) ? 32 : printWidthInChars;
            CurrencyShortName = currencyShortName;
            CountryISOCode = countryISOCode;
            BarcodeText = barcodeText;
            AskCustomerInfo = askCustomerInfo;
            CompanyName = companyName;
            ShiftId = shiftId;
            UseVat = useVat;
            EnforceEnterAmount = enforceEnterAmount;
            CashcountEntry = cashcountEntry;
            CashcountMode = cashcountMode;
            PrintKitchenRemarkArea = printRemarkArea;
            LogoContent = logoContent;
            // A null list becomes an empty one so the placeholder pass below can iterate without a
            // null check. A non-null list is kept by reference, so the caller's own line objects
            // are the ones rewritten.
            Header = header ?? new List<PrintLineBase>();
            Footer = footer ?? new List<PrintLineBase>();
            ReceiptBarcodeMode = receiptBarcodeMode;
            OrderNumberPrinting = orderNumberPrinting;
            LanguageCode = languageCode;

            // The banner is built only after LanguageCode and PosTicket are assigned, because
            // Translate reads Lang and the Is* checks read PosTicket. Moving these lines above the
            // assignments would translate with the wrong language or fail on a null ticket.
            string ss = "*** " + Translate("Sale") + " ***";
            // Refund is tested first, so a refund ticket that also carries balance objects still
            // gets the refund banner. Balance deposits and reports get an empty string, which
            // makes "#TYPE" disappear from the text.
            if (IsRefund) ss = "*** " + Translate("Refund") + " ***";
            else if (IsBalanceDeposit || IsBalanceReport) ss = "";

            // Must run after LocationName is set, since ReplaceValues substitutes it for
            // "#LOCATION_NAME".
            ReplaceHeaderPlaceHolders(ss);
            ReplaceFooterPlaceHolders(ss);
        }

        /// <summary>
        /// The private setter lets ForKitchenPrint assign this in an object initializer; get-only
        /// properties such as LocationName cannot be set there.
        /// </summary>
        public Alvono.Base.PosTicket.Base.PosTicket PosTicket { get; private set; }
        public long LocationNumber { get; private set; }
        public string LocationName { get; }
        public int PrintWidthInChars { get; }
        public string CurrencyShortName { get; }
        public string CountryISOCode { get; }
        public string BarcodeText { get; }
        public bool AskCustomerInfo { get; }
        public string CompanyName { get; }
        public int ShiftId { get; }
        public bool UseVat { get; }
        public EnforceEnterAmountEnum EnforceEnterAmount { get; }
        public CashcountEntryEnum CashcountEntry { get; }
        public CashcountModeEnum CashcountMode { get; }
        public bool PrintKitchenRemarkArea { get; private set; }
        public byte[] LogoContent { get; }

        public List<PrintLineBase> Header { get; }
        public List<PrintLineBase> Footer { get; }
        public ReceiptBarcodeEnum ReceiptBarcodeMode { get; }
        public OrderNumberPrintingEnum OrderNumberPrinting { get; private set; }
        public string LanguageCode { get; private set; }

        #region Conditionals

        /// <summary>
        /// Derives the lookup key for LocalTexts. An explicit LanguageCode such as "nl-NL" yields
        /// "nl", and without one the current UI culture's two-letter name is used. The value is
        /// recomputed on every access, creating a new CultureInfo each time.
        /// </summary>
        public string Lang => (LanguageCode != null ? new CultureInfo(LanguageCode) : CultureInfo.CurrentUICulture).TwoLetterISOLanguageName.ToLower();
        /// <summary>
        /// Each of these checks reports whether the ticket holds at least one object of the given
        /// type, so they depend on what was added to PosTicket before this instance was built.
        /// </summary>
        public bool IsCopy => PosTicket.GetFirstOfType<PosTicketPrintCopy>() != null;
        public bool IsBalanceReport => PosTicket.GetFirstOfType<PosTicketBalanceReport>() != null;
        public bool IsRefund => PosTicket.GetFirstOfType<PosTicketRefundInfo>() != null;
        /// <summary>
        /// The "?.Any() == true" form treats a null result from GetObjectsOfType as false instead
        /// of throwing. Either a plain balance deposit or an EFT balance deposit is enough.
        /// </summary>
        public bool IsBalanceDeposit => PosTicket.GetObjectsOfType<PosTicketBalanceDeposit>()?.Any() == true || PosTicket.GetObjectsOfType<PosTicketBalanceEftDeposit>()?.Any() == true;
        #endregion

        /// <summary>
        /// Resolves a label in three steps: the entry for the current language, then the English
        /// entry, then the key itself. With Lang "de" and key "Sale" the result is "Sale" from the
        /// English table. An unknown key "Foo" comes back as "Foo" in any language.
        /// </summary>
        public string Translate(string key)
        {
            // A language table may lack a key even when the language exists, so both lookups are
            // checked before indexing.
            if (LocalTexts.ContainsKey(Lang) && LocalTexts[Lang].ContainsKey(key)) return LocalTexts[Lang][key];
            // The "en" table is the fallback for every language, so a new label should be added
            // there at least. Otherwise the raw key is printed.
            return LocalTexts["en"].TryGetValue(key, out var output) ? output : key;
        }
        /// <summary>
        /// Outer keys are lowercase two-letter codes matching Lang; inner keys are the label names
        /// passed to Translate. Languages not listed here use the English table wholesale.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> LocalTexts = new Dictionary<string, Dictionary<string, string>>()
        {
            {"en", new Dictionary<string, string>()
              {
                {"Term", "Term"},
                {"Date", "Date"},
                {"Ticket", "Ticket"},
                {"Sale", "Sale"},
                {"Refund", "Refund"},
                {"NotATicketHeader", "THIS IS NOT A TICKET"},
                {"COPY", "COPY"},
                {"PrintSaleInfo", "Proforma"},
                {"StoppedTransaction", "STOPPED TRANSACTION"},
                {"RefundTicket", "Refund ticket"},
                {"Total", "Total"},
                {"Item_LowerCase", "item"},
                {"Discount", "Discount"},
                {"OriginalPrice", "Original price:"},
                {"Refunded", "refunded"},
                {"EFT", "EFT"},
                {"FailedEft", "FAILED" },
                {"FoodTickets", "Food tickets"},
                {"Prepayment", "Prepayment"},
                {"OnAccount", "On account"},
                {"Rate", "Rate"},
                {"Exclusive", "Exclusive"},
                {"VAT", "VAT"},
                {"User", "User"},
                {"Location", "Location"},
                {"Device", "Device"},
                {"Shift", "Shift"},
                {"Entered", "Entered"},
                {"Difference", "Difference"},
                {"Totals", "Totals"},
                {"Turnover", "Turnover"},
                {"TransactionCount", "Transaction count"},
                {"TurnoverRefund", "Total refunds"},
                {"TurnoverReturn", "Total returns"},
                {"Customers", "Customers"},
                {"Discounts", "Discounts"},
                {"Deposits", "Deposits"},
                {"TicketNumbers", "Ticket numbers"},
                {"Payments", "PAYMENTS"},
                {"CashPayments", "Cash payments"},
                {"CreditCards", "Credit cards"},
                {"PrePayments", "Pre payments"},
                {"FullyPaidVouchers", "Fully paid vouchers" },
                {"Cashcount", "Cashcount"},
                {"StartingBalance", "Starting balance"},
                {"EndBalance", "End balance"},
                {"TotalCounted", "Total counted"},
                {"CashSpecification", "Cash specification"},
                {"Customer", "Customer"},
                {"OfflineTransaction", "Offline sale"},
                {"Deposit", "Deposit"},
                {"Withdrawal", "Withdrawal"},
                {"Valuta", "Currency"},
                {"Sealbag", "Sealbag"},
                {"Table", "Table"},
                {"Items_LowerCase", "items"},
                {"ETickets", "E-Tickets"},
                {"Change", "Change"},
                {"ItemsCount", "Total items"},
                {"NewBalance", "New balance"},
                {"YourOrderNumber", "Your order number is"},
                {"OtherPayments", "Other payments"},
                {"Signature", "Signature"},
                {"Debtor", "Debtor"},
                {"Reference", "Reference"},
                {"Amount", "Amount"},
                {"BurnedPoints", "Burned points"},
                {"LoyaltyCard", "Loyalty card"},
                {"VatNumber", "VAT number"},
            }
            },
            {"nl", new Dictionary<string, string>()
              {
                {"Term", "Term"},
                {"Date", "Datum"},
                {"Ticket", "Ticket"},
                {"Sale", "Verkoop"},
                {"Refund", "Verkoop retourneren"},
                {"NotATicketHeader", "DIT IS GEEN TICKET"},
                {"COPY", "KOPIEBON"},
                {"PrintSaleInfo", "Proforma"},
                {"StoppedTransaction", "TRANSACTIE GESTOPT"},
                {"RefundTicket", "Ticket terugbetalen"},
                {"Total", "Totaal"},
                {"Item_LowerCase", "Artikel"},
                {"Discount", "Korting"},
                {"OriginalPrice", "Originele prijs:"},
                {"Refunded", "terugbetaald"},
                {"EFT", "EFT"},
                {"FailedEft", "MISLUKT" },
                {"FoodTickets", "Voedselbonnen"},
                {"Prepayment", "Vooruitbetaling"},
                {"OnAccount", "Op rekening"},
                {"Rate", "Tarief"},
                {"Exclusive", "Exclusief"},
                {"VAT", "BTW"},
                {"User", "Gebruiker"},
                {"Location", "Locatie"},
                {"Device", "Apparaat"},
                {"Shift", "Shift"},
                {"Entered", "Entered"},
                {"Difference", "Verschil"},
                {"Totals", "Totaalen"},
                {"Turnover", "Omzet"},
                {"TransactionCount", "Aantal transacties"},
                {"TurnoverRefund", "Totaal retouren"},
                {"TurnoverReturn", "Total returns"},
                {"Customers", "Klanten"},
                {"Discounts", "Kortingen"},
                {"Deposits", "Stortingen"},
                {"TicketNumbers", "Ticket numbers"},
                {"Payments", "BETALINGEN"},
                {"CashPayments", "Contante betalingen"},
                {"CreditCards", "Kredietkaarten"},
                {"PrePayments", "Vooruitbetalingen"},
                {"FullyPaidVouchers", "Volledig betaalde vouchers" },
                {"Cashcount", "Kasopmaak"},
                {"StartingBalance", "Starting balance"},
                {"EndBalance", "End balance"},
                {"TotalCounted", "Totaal geteld"},
                {"CashSpecification", "Cash specificatie"},
                {"Customer", "Klant"},
                {"OfflineTransaction", "Offline verkoop"},
                {"Deposit", "Storting"},
                {"Withdrawal", "Opname"},
                {"Valuta", "Valuta"},
                {"Sealbag", "Sealbag"},
                {"Table", "Tafel"},
                {"Items_LowerCase", "artikelen"},
                {"ETickets", "E-Kaartjes"},
                {"Change", "Change"},
                {"ItemsCount", "Totaal artikelen"},
                {"NewBalance", "Nieuw saldo"},
                {"YourOrderNumber", "Uw bestelnummer is"},
                {"OtherPayments", "Andere betalingen"},
                {"Signature", "Handtekening"},
                {"Debtor", "Debiteur"},
                {"Reference", "Referentie"},
                {"Amount", "Bedrag"},
                {"BurnedPoints", "Verbrande punten"},
                {"LoyaltyCard", "Loyaliteitskaart"},
                {"VatNumber", "BTW nummer"},
            }
            },
            {"sk", new Dictionary<string, string>()
              {
                {"Term", "Term"},
                {"Date", "Dátum"},
                {"Ticket", "Doklad"},
                {"Sale", "Predaj"},
                {"Refund", "Vrátiť predaj"},
                {"NotATicketHeader", "TOTO NIE JE LÍSTOK"},
                {"COPY", "KÓPIA"},
                {"PrintSaleInfo", "Proforma"},
                {"StoppedTransaction", "PREDAJ ZRUŠENÝ"},
                {"RefundTicket", "Vrátiť predaj"},
                {"Total", "Celkom"},
                {"Item_LowerCase", "položka"},
                {"Discount", "Zľava"},
                {"OriginalPrice", "Pôvodná cena:"},
                {"Refunded", "vrátené"},
                {"EFT", "EFT"},
                {"FailedEft", "ZLYHALO" },
                {"FoodTickets", "Stravné lístky"},
                {"Prepayment", "Platba dopredu"},
                {"OnAccount", "Na účet"},
                {"Rate", "Sadzba"},
                {"Exclusive", "bez DPH"},
                {"VAT", "DPH"},
                {"User", "Užívateľ"},
                {"Location", "Lokácia"},
                {"Device", "Zariadenie"},
                {"Shift", "Smena"},
                {"Entered", "Zadané"},
                {"Difference", "Rozdiel"},
                {"Totals", "Súčty"},
                {"Turnover", "Obrat"},
                {"TransactionCount", "Počet transakcií"},
                {"TurnoverRefund", "Celkové vratky"},
                {"TurnoverReturn", "Celkové vrátenia"},
                {"Customers", "Zákazníci"},
                {"Discounts", "Zľavy"},
                {"Deposits", "Vklady"},
                {"TicketNumbers", "Čísla lístkov"},
                {"Payments", "PLATBY"},
                {"CashPayments", "Platby v hotovosti"},
                {"CreditCards", "Kreditne karty"},
                {"PrePayments", "Platby dopredu"},
                {"FullyPaidVouchers", "Predplatene vouchery" },
                {"Cashcount", "Uzávierka"},
                {"StartingBalance", "Počiatočný zostatok"},
                {"EndBalance", "Konečný zostatok"},
                {"TotalCounted", "Celkom narátané"},
                {"CashSpecification", "Špecifikácia hotovosti"},
                {"Customer", "Zákazník"},
                {"OfflineTransaction", "Paragón"},
                {"Deposit", "Vklad"},
                {"Withdrawal", "Výber"},
                {"Valuta", "Valuty"},
                {"Sealbag", "Peňažné vrecko"},
                {"Table", "Stôl"},
                {"Items_LowerCase", "položiek"},
                {"ETickets", "E-listky"},
                {"Change", "Change"},
                {"ItemsCount", "Položiek celkom"},
                {"NewBalance", "Nový zostatok"},
                {"YourOrderNumber", "Číslo vašej objednávky je"},
                {"OtherPayments", "Ostatné platby"},
                {"Signature", "Podpis"},
                {"Debtor", "Dlžník"},
                {"Reference", "Referencia"},
                {"Amount", "Suma"},
                {"BurnedPoints", "Použité body"},
                {"LoyaltyCard", "Vernostná karta"},
                {"VatNumber", "Vat number"},
            }
            },
        };

        #region PlaceHolders

        /// <summary>
        /// Builds an instance carrying only the ticket, location number, remark-area flag,
        /// order-number mode and language. No header or footer processing happens, and fields such
        /// as LocationName and CurrencyShortName stay null. Code using the result must not rely on
        /// them.
        /// </summary>
        public static ReceiptInfo ForKitchenPrint(Alvono.Base.PosTicket.Base.PosTicket posTicket, long locationNumber, bool printKitchenArea, OrderNumberPrintingEnum orderNumberPrinting, string languageCode = null)
        {
            return new ReceiptInfo()
            {
                PosTicket = posTicket,
                LocationNumber = locationNumber,
                PrintKitchenRemarkArea = printKitchenArea,
                OrderNumberPrinting = orderNumberPrinting,
                LanguageCode = languageCode
            };
        }

        /// <summary>
        /// Header and footer share one implementation; these wrappers only pick which list to
        /// process.
        /// </summary>
        private void ReplaceHeaderPlaceHolders(string type)
        {
           ReplaceReceiptPlaceholders(Header, type);
        }

        private void ReplaceFooterPlaceHolders(string type)
        {
            ReplaceReceiptPlaceholders(Footer, type);
        }

        /// <summary>
        /// Rewrites the text of matching lines in place and returns nothing, so the effect is
        /// visible through the Header and Footer lists and any other holder of the same line
        /// objects.
        /// </summary>
        private void ReplaceReceiptPlaceholders(List<PrintLineBase> lines, string type)
        {
            lines.ForEach(l =>
            {
                // The exact-type comparison means subclasses of PrintLineText are left untouched,
                // unlike an "is" check. Other line kinds, such as images or barcodes, are skipped
                // too.
                if (l.GetType() == typeof(PrintLineText))
                {
                    var line = l as PrintLineText;
                    // Each of the three text slots is handled independently; a slot that is null
                    // or has null text is skipped, so one line can carry tokens in any combination
                    // of center, left and right.
                    if (line?.Center?.Text != null) line.Center.Text = ReplaceValues(line.Center.Text, type, LocationName);
                    if (line?.Left?.Text != null) line.Left.Text = ReplaceValues(line.Left.Text, type, LocationName);
                    if (line?.Right?.Text != null) line.Right.Text = ReplaceValues(line.Right.Text, type, LocationName);

                }
            });
        }

        /// <summary>
        /// Performs plain sequential string replacements, where every occurrence of each token is
        /// replaced. A value inserted by an earlier step is still scanned by the later ones, so a
        /// location name containing "#TYPE" would itself be rewritten.
        /// </summary>
        private string ReplaceValues(string text, string type = "", string locationName = "")
        {
            // Location ID and number come from the ticket rather than from the constructor's
            // locationNumber argument. Only the name uses the value passed in.
            text = text.Replace("#LOCATION_ID", PosTicket.LocationId.ToString());
            text = text.Replace("#LOCATION_NUMBER", PosTicket.LocationNumber.ToString());
            // If locationName is null, String.Replace removes the token instead of throwing.
            text = text.Replace("#LOCATION_NAME", locationName);
            // The transaction date uses its type's default ToString, so its layout follows the
            // current culture. The current date below uses a fixed day-first pattern.
            text = text.Replace("#TRANSACTION_DATE", PosTicket.TransactionDate.ToString());
            text = text.Replace("#TICKET_NUMBER", PosTicket.TicketNumber.ToString());
            // The clock is read when the receipt info is built, not when the receipt is printed.
            // In a custom format "/" is the culture's date separator, so some cultures print other
            // separators.
            text = text.Replace("#CURRENT_DATE", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            text = text.Replace("#USER_ID", PosTicket.UserId.ToString() ?? "");
            text = text.Replace("#USER_NAME", PosTicket.UserName ?? "");
            // The type banner is substituted last. For balance deposits and reports it is the
            // empty string, so the token simply vanishes from the line.
            text = text.Replace("#TYPE", type);
            return text;
        }

        #endregion
    }
}
