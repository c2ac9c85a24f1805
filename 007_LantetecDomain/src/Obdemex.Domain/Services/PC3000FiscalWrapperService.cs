/*
 * Turns point-of-sale tickets into requests for a fiscal device service and maps the replies into
 * SlovakFiscalResponse objects. Init must run first: it builds the PC3000FiscalService client and
 * fetches the merchant, and every other method calls through that client, so they throw
 * NullReferenceException before it. SendReceipt takes one of three paths: a balance deposit
 * becomes a cash request, a ticket with invoice payments becomes an invoice document, and any
 * other ticket becomes an itemised sale document with grouped payments. A failed document store or
 * update can record a document to fix in ReceiptToUpdate. UpdateFailedReceipt clears it once that
 * fix succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.PosTicket;
using Alvono.Base.PosTicket.Base;
using Alvono.Base.PosTicket.Enums;
using Alvono.Forms.Interfaces;
using Newtonsoft.Json;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Models.PC3000Ekasa;
using SlovakFiscalResponse = Alvono.Base.Models.SlovakFiscalResponse;
using SlovakFiscalUpdateReceipt = Alvono.Base.Models.SlovakFiscalUpdateReceipt;

namespace Lantetec.Domain.Services
{
    public class PC3000FiscalWrapperService : ISlovakFiscalWrapperService
    {
        /// <summary>
        /// Client created by Init and replaced on every init that does not return early; every
        /// later call uses it.
        /// </summary>
        private PC3000FiscalService _landiEkasa;
        /// <summary>
        /// Set when a store or update reply names a document to fix; only a successful
        /// UpdateFailedReceipt clears it, and a successful store leaves it unchanged.
        /// </summary>
        private SlovakFiscalUpdateReceipt _receiptToUpdate;
        private readonly ILogService _logService;
        /// <summary>
        /// True only after a merchant was fetched; Init uses it to skip work when force is false.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Kept so the IsInitialized getter can retry Init with the same device id.
        /// </summary>
        private string _deviceId;

        public Merchant Merchant { get; private set; }

        public bool IsInitialized
        {
            // Not a plain flag read: once initialized it returns true at once, otherwise it calls
            // Init again, which makes a blocking network call on every read until one succeeds.
            get { return Init("", _deviceId, false); }
        }

        public SlovakFiscalUpdateReceipt ReceiptToUpdate
        {
            get { return _receiptToUpdate; }
        }

        /// <summary>
        /// Init reads this when it builds the client, so a change takes effect only on the next
        /// init that does not return early.
        /// </summary>
        public string Url { get; set; } = "http://localhost:13083";

        public PC3000FiscalWrapperService(ILogService logService)
        {
            _logService = logService;
        }

        /// <summary>
        /// With force false and an earlier success, returns true without contacting the device;
        /// otherwise it builds a fresh client and blocks on GetMerchant. A reply without a merchant
        /// resets the flag to false but keeps the earlier Merchant value.
        /// </summary>
        public bool Init(string deviceGuid, string deviceId, bool force = false)
        {
            if (!force && _isInitialized)
            {
                return true;
            }

            _deviceId = deviceId;
            _landiEkasa = new PC3000FiscalService(Url, deviceId, _logService);
            // Blocking on Result means a faulted task surfaces here wrapped in an
            // AggregateException.
            MerchantResponse merchantResponse = _landiEkasa.GetMerchant().Result;
            if (merchantResponse.merchant != null)
            {
                Merchant = merchantResponse.merchant;
                _isInitialized = true;
            }
            else
            {
                _isInitialized = false;
            }

            return _isInitialized;
        }

        /// <summary>
        /// Deposit ticket types are checked first, so a deposit never reaches the document paths
        /// even if it also carries invoice payments. A missing customer info object means no
        /// electronic receipt is requested.
        /// </summary>
        public SlovakFiscalResponse SendReceipt(PosTicket posTicket)
        {
            List<PosTicketOfflineTransaction> offlineTransactions = posTicket.GetObjectsOfType<PosTicketOfflineTransaction>().ToList();
            List<PosTicketInvoicePayment> invoicePayments = posTicket.GetObjectsOfType<PosTicketInvoicePayment>().ToList();
            PosTicketCustomerInfo customerInfo = posTicket.GetObjectsOfType<PosTicketCustomerInfo>().FirstOrDefault();
            SlovakFiscalResponse response;

            if (posTicket.TicketTypeEnum == TicketTypeEnum.BalanceDeposit || posTicket.TicketTypeEnum == TicketTypeEnum.BalanceEftDeposit)
            {
                decimal amount;
                string remark;
                if (posTicket.TicketTypeEnum == TicketTypeEnum.BalanceDeposit)
                {
                    // First throws InvalidOperationException if a BalanceDeposit ticket holds no
                    // PosTicketBalanceDeposit object; the EFT branch has the same precondition.
                    PosTicketBalanceDeposit deposit = posTicket.GetObjectsOfType<PosTicketBalanceDeposit>().First();
                    amount = deposit.Value;
                    remark = deposit.Remark;
                }
                else
                {
                    PosTicketBalanceEftDeposit eftDeposit = posTicket.GetObjectsOfType<PosTicketBalanceEftDeposit>().First();
                    amount = eftDeposit.Value;
                    remark = eftDeposit.Remark;
                }

                CashRequest cashRequest = CreateCashRequest(amount, remark);
                response = ProcessCashRequest(cashRequest).Result;
            }
            else if (invoicePayments.Count > 0)
            {
                StoreDocumentRequest invoiceRequest = CreateInvoiceRequest(posTicket, invoicePayments, offlineTransactions, customerInfo?.SendAsEmail ?? false);
                response = ProcessStoreDocumentRequest(invoiceRequest).Result;
            }
            else
            {
                StoreDocumentRequest saleRequest = CreateSaleRequest(posTicket, offlineTransactions, customerInfo?.SendAsEmail ?? false);
                response = ProcessStoreDocumentRequest(saleRequest).Result;
            }

            return response;
        }

        /// <summary>
        /// Success depends only on whether the reply carries a cash record. On failure the device's
        /// error message is passed through and no fiscal object is set.
        /// </summary>
        private async Task<SlovakFiscalResponse> ProcessCashRequest(CashRequest cashRequest)
        {
            SlovakFiscalResponse modernPosEkasaResponse = new SlovakFiscalResponse();
            CashResponse response = await _landiEkasa.Cash(cashRequest).ConfigureAwait(false);
            if (response.cash != null)
            {
                // The remark is printed only after the cash operation succeeded. The print reply
                // is not inspected, so a print failure does not change Success.
                if (!string.IsNullOrWhiteSpace(cashRequest.Remark))
                {
                    await _landiEkasa.Print(cashRequest.Remark);
                }

                modernPosEkasaResponse.FiscalObject = new PosTicketSKFiscalization
                {
                    CashRegisterCode = response.cash.cashRegisterCode,
                    DIC = response.cash.merchant.dic,
                    ICDPH = response.cash.merchant.icDph,
                    ICO = response.cash.merchant.ico,
                    OKP = response.cash.okp,
                    PKP = response.cash.pkp,
                    UID = response.cash.uuid
                };
                modernPosEkasaResponse.Success = true;
            }
            else
            {
                modernPosEkasaResponse.Success = false;
                modernPosEkasaResponse.ErrorMessage = response.errorMessage;
            }

            return modernPosEkasaResponse;
        }

        /// <summary>
        /// Maps a stored document into PosTicketSKFiscalization. sequenceId must be present on
        /// success, because .Value throws InvalidOperationException when it is null.
        /// </summary>
        private async Task<SlovakFiscalResponse> ProcessStoreDocumentRequest(StoreDocumentRequest docRequest)
        {
            SlovakFiscalResponse modernPosEkasaResponse = new SlovakFiscalResponse();
            DocumentResponse documentResponse = await _landiEkasa.StoreDocument(docRequest).ConfigureAwait(false);
            if (documentResponse.document != null)
            {
                modernPosEkasaResponse.FiscalObject = new PosTicketSKFiscalization
                {
                    CashRegisterCode = documentResponse.document.cashRegisterCode,
                    DIC = documentResponse.document.merchant.dic,
                    ICDPH = documentResponse.document.merchant.icDph,
                    ICO = documentResponse.document.merchant.ico,
                    OKP = documentResponse.document.okp,
                    PKP = documentResponse.document.pkp,
                    UID = documentResponse.document.uuid,
                    EkasaTicketNumber = documentResponse.document.sequenceId.Value
                };
                modernPosEkasaResponse.Success = true;

                // A receipt that is not valid base64 leaves Success true; only a note is appended
                // to ErrorMessage and ReceiptBitmap stays unset.
                if (!string.IsNullOrEmpty(documentResponse.document.electronicReceipt))
                {
                    try
                    {
                        modernPosEkasaResponse.ReceiptBitmap = Convert.FromBase64String(documentResponse.document.electronicReceipt);
                    }
                    catch (Exception)
                    {
                        modernPosEkasaResponse.ErrorMessage += "Failed to read electronicReceipt";
                    }
                }
            }
            else
            {
                // If the failure reply names no document to fix, any earlier _receiptToUpdate is
                // kept as it was.
                if (documentResponse.ekasaStatus?.documentToFix != null)
                {
                    _receiptToUpdate = new SlovakFiscalUpdateReceipt
                    {
                        CreateDate = documentResponse.ekasaStatus.documentToFix.createDate,
                        IssueDate = documentResponse.ekasaStatus.documentToFix.issueDate,
                        InvoiceId = documentResponse.ekasaStatus.documentToFix.invoiceId
                    };
                }

                modernPosEkasaResponse.Success = false;
                modernPosEkasaResponse.ErrorMessage = documentResponse.errorMessage;
            }

            return modernPosEkasaResponse;
        }

        private CashRequest CreateCashRequest(decimal amount, string remark)
        {
            return new CashRequest
            {
                amount = amount,
                Remark = remark
            };
        }

        /// <summary>
        /// Uses only the first invoice payment for invoice number and amount, sends a UF document
        /// with no line entries, and tags the customer reference as an ICO when one is set.
        /// </summary>
        private StoreDocumentRequest CreateInvoiceRequest(PosTicket posTicket, List<PosTicketInvoicePayment> invoicePaymentObjects, List<PosTicketOfflineTransaction> offlineTransactionObjects, bool sendByEmail)
        {
            PosTicketInvoicePayment invoicePayment = invoicePaymentObjects.First();
            StoreDocumentRequest request = new StoreDocumentRequest
            {
                invoiceId = invoicePayment.InvoiceNumber,
                amount = invoicePayment.Amount,
                type = DocumentTypeType.UF.ToString(),
                electronicReceipt = sendByEmail
            };

            if (!string.IsNullOrEmpty(posTicket.CustomerReference))
            {
                request.customer = new Customer
                {
                    customerIdType = CustomerIdTypeType.ICO,
                    id = posTicket.CustomerReference
                };
            }

            // The creation time of the first offline transaction is sent as paragonDate, marking
            // the document as entered after the fact.
            if (offlineTransactionObjects.Count > 0)
            {
                PosTicketOfflineTransaction offlineTransaction = offlineTransactionObjects.First();
                request.paragonDate = offlineTransaction.Created;
            }

            return request;
        }

        /// <summary>
        /// Builds a PD document from the ticket's item sale lines, then fills in the total, the
        /// paragon date and the payments grouped by kind.
        /// </summary>
        private StoreDocumentRequest CreateSaleRequest(PosTicket posTicket, List<PosTicketOfflineTransaction> offlineTransactionObjects, bool sendByEmail)
        {
            List<DocumentReceiptItem> items = new List<DocumentReceiptItem>();
            // Matches the exact type, so subclasses are not found. Null is possible here; only the
            // refund branch below dereferences it.
            PosTicketRefundInfo refundInfo = (PosTicketRefundInfo)posTicket.Objects
                .Where(x => x.GetType() == typeof(PosTicketRefundInfo))
                .FirstOrDefault();
            // IsSubclassOf excludes objects whose type is PosTicketPayment itself; only derived
            // payment types are collected.
            IEnumerable<PosTicketObject> paymentObjects = posTicket.Objects
                .Where(x => x.GetType().IsSubclassOf(typeof(PosTicketPayment)));

            StoreDocumentRequest request = new StoreDocumentRequest
            {
                type = DocumentTypeType.PD.ToString(),
                electronicReceipt = sendByEmail
            };

            if (!string.IsNullOrEmpty(posTicket.CustomerReference))
            {
                request.customer = new Customer
                {
                    customerIdType = CustomerIdTypeType.ICO,
                    id = posTicket.CustomerReference
                };
            }

            // Exact type match again, so subclasses of PosTicketItemSale are not sent as entries.
            foreach (PosTicketObject ticketObject in posTicket.Objects.Where(o => o.GetType() == typeof(PosTicketItemSale)).ToList())
            {
                PosTicketItemSale itemSale = (PosTicketItemSale)ticketObject;
                ItemTypeType itemType = ItemTypeType.SALE;

                // Negative quantities become refund lines: REFUND when the item is flagged
                // Refunded, otherwise PACKING_REFUND. The discount is folded into the unit price.
                if (itemSale.Qty < 0m)
                {
                    if (itemSale.Refunded)
                    {
                        itemType = ItemTypeType.REFUND;
                    }
                    else
                    {
                        itemType = ItemTypeType.PACKING_REFUND;
                    }

                    decimal price = itemSale.Price;
                    if (itemSale.HasDiscount)
                    {
                        // Example: Qty -2, Price 5, Discount 2 gives 5 - 2/(-2) = 6; after the
                        // sign flips below the line is price -6, quantity 2, total -12, which
                        // equals Qty×Price - Discount.
                        price = itemSale.Price - itemSale.Discount / itemSale.Qty;
                    }

                    items.Add(new DocumentReceiptItem
                    {
                        itemType = itemType.ToString(),
                        name = itemSale.Description,
                        price = price * -1m,
                        quantity = itemSale.Qty * -1m,
                        vatRate = GetVatRateString(itemSale.VatPerc),
                        referenceDocumentId = itemType == ItemTypeType.REFUND
                            ? (itemSale.PosTicketAttributes.Contains("FiscalIdentifier")
                                ? itemSale.PosTicketAttributes.Get("FiscalIdentifier")
                                : refundInfo.TicketNumber.ToString())
                            : string.Empty
                    });
                }
                else
                {
                    // A positive line in group 1, subgroup 1 is sent as PACKING_REFUND, and
                    // because of the else-if its discount is not emitted.
                    if (itemSale.ItemGroupId == 1 && itemSale.ItemSubGroupId == 1)
                    {
                        itemType = ItemTypeType.PACKING_REFUND;
                    }
                    else if (itemSale.HasDiscount)
                    {
                        // A separate DISCOUNT line with the same quantity and a per-unit price of
                        // -Discount/Qty; e.g. Qty 3, Discount 1.5 gives price -0.5, line total
                        // -1.5.
                        items.Add(new DocumentReceiptItem
                        {
                            itemType = ItemTypeType.DISCOUNT.ToString(),
                            name = itemSale.Description,
                            price = -1m * itemSale.Discount / itemSale.Qty,
                            quantity = itemSale.Qty,
                            vatRate = GetVatRateString(itemSale.VatPerc)
                        });
                    }

                    items.Add(new DocumentReceiptItem
                    {
                        itemType = itemType.ToString(),
                        name = itemSale.Description,
                        price = itemSale.Price,
                        quantity = itemSale.Qty,
                        vatRate = GetVatRateString(itemSale.VatPerc)
                    });
                }
            }

            request.documentEntries = items.ToArray();
            // The total is computed from the entries just built, so discount and refund lines
            // reduce it. Example: sale Qty 3 at Price 2 with Discount 1.5 gives 6 - 1.5 = 4.5.
            request.amount = items.Sum(x => x.price * x.quantity);

            if (offlineTransactionObjects.Count > 0)
            {
                PosTicketOfflineTransaction offlineTransaction = offlineTransactionObjects.First();
                request.paragonDate = offlineTransaction.Created;
            }

            // Payments are keyed by a fixed label per payment kind, and several payments of one
            // kind are summed. Payment subclasses not listed below are left out.
            Dictionary<string, decimal> payments = new Dictionary<string, decimal>();
            foreach (PosTicketObject paymentObject in paymentObjects)
            {
                if (paymentObject is PosTicketCashPayment cashPayment)
                {
                    AddPayment(payments, "Hotovosť", cashPayment.Amount);
                }
                else if (paymentObject is PosTicketEftPayment eftPayment)
                {
                    AddPayment(payments, "Karta", eftPayment.Amount);
                }
                else if (paymentObject is PosTicketFoodTicketPayment foodTicketPayment)
                {
                    AddPayment(payments, "Stravné lístky", foodTicketPayment.Amount);
                }
                else if (paymentObject is PosTicketInvoicePayment invoicePayment)
                {
                    AddPayment(payments, "Faktúra", invoicePayment.Amount);
                }
            }

            // With no recognised payments, request.payments is left at its default instead of
            // being set to an empty dictionary.
            if (payments.Count > 0)
            {
                request.payments = payments;
            }

            return request;
        }

        /// <summary>
        /// Adds to an existing label or creates it; e.g. two card payments of 10 and 5 give one
        /// entry of 15.
        /// </summary>
        private static void AddPayment(Dictionary<string, decimal> payments, string paymentName, decimal amount)
        {
            if (payments.ContainsKey(paymentName))
            {
                payments[paymentName] += amount;
            }
            else
            {
                payments.Add(paymentName, amount);
            }
        }

        /// <summary>
        /// Only 20, 10 and 0 map to named rates; decimal equality ignores scale, so 20.00m also
        /// matches. Any other rate falls back to decimal.ToString, which follows the current
        /// culture, so 5.5m may come out as "5,5".
        /// </summary>
        private string GetVatRateString(decimal vatRate)
        {
            if (vatRate == 20m)
            {
                return VatRateType.VAT_20.ToString();
            }

            if (vatRate == 10m)
            {
                return VatRateType.VAT_10.ToString();
            }

            if (vatRate == 0m)
            {
                return VatRateType.VAT_0.ToString();
            }

            return vatRate.ToString();
        }

        /// <summary>
        /// Sends a street address as the device location. It blocks until the call completes and
        /// discards the reply, so failures reported in the reply are not surfaced.
        /// </summary>
        public void RegisterLocation(string buildingNumber, string country, string city, string postalCode, string propertyRegistrationNumber, string street)
        {
            UpdateLocationRequest request = new UpdateLocationRequest
            {
                location = new Location
                {
                    physicalAddress = new PhysicalAddress
                    {
                        buildingNumber = buildingNumber,
                        country = country,
                        municipality = city,
                        postalCode = postalCode,
                        propertyRegistrationNumber = propertyRegistrationNumber,
                        street = street
                    }
                }
            };
            _ = _landiEkasa.UpdateLocation(request).Result;
        }

        /// <summary>
        /// Same as the address overload, but sends GPS coordinates instead; the reply is also
        /// discarded.
        /// </summary>
        public void RegisterLocation(decimal axisX, decimal axisY)
        {
            UpdateLocationRequest request = new UpdateLocationRequest
            {
                location = new Location
                {
                    gps = new Gps
                    {
                        x = axisX,
                        y = axisY
                    }
                }
            };
            _ = _landiEkasa.UpdateLocation(request).Result;
        }

        /// <summary>
        /// The same password is passed for both password arguments. Success means only that a
        /// merchant came back; Merchant and the init state are not updated here.
        /// </summary>
        public async Task<SlovakFiscalResponse> SetAuthorizationDataAsync(string identityContent, string authContent, string password)
        {
            MerchantResponse merchantResponse = await _landiEkasa.StoreMerchant(identityContent, authContent, password, password).ConfigureAwait(false);
            if (merchantResponse.merchant != null)
            {
                return new SlovakFiscalResponse { Success = true };
            }

            return new SlovakFiscalResponse
            {
                ErrorMessage = merchantResponse.errorMessage,
                Success = false
            };
        }

        /// <summary>
        /// Submits the recorded document to fix. CreateDate and IssueDate must be set, since .Value
        /// throws InvalidOperationException on null. A null invoice id is sent as an empty string,
        /// and useLastMerchant is always true.
        /// </summary>
        public async Task<SlovakFiscalResponse> UpdateFailedReceipt(SlovakFiscalUpdateReceipt receipt)
        {
            SlovakFiscalResponse modernPosEkasaResponse = new SlovakFiscalResponse();
            UpdateDocumentsRequest request = new UpdateDocumentsRequest
            {
                fixDocument = new FixDocument
                {
                    createDate = receipt.CreateDate.Value,
                    issueDate = receipt.IssueDate.Value,
                    invoiceId = string.IsNullOrEmpty(receipt.InvoiceId) ? "" : receipt.InvoiceId,
                    useLastMerchant = true
                }
            };

            DocumentResponse documentResponse = await _landiEkasa.UpdateDocument(request).ConfigureAwait(false);
            // Success clears the pending fix; a failure can replace it with whatever document the
            // device now reports.
            if (documentResponse.document != null)
            {
                _receiptToUpdate = null;
                modernPosEkasaResponse.Success = true;
            }
            else
            {
                if (documentResponse.ekasaStatus?.documentToFix != null)
                {
                    _receiptToUpdate = new SlovakFiscalUpdateReceipt
                    {
                        CreateDate = documentResponse.ekasaStatus.documentToFix.createDate,
                        IssueDate = documentResponse.ekasaStatus.documentToFix.issueDate,
                        InvoiceId = documentResponse.ekasaStatus.documentToFix.invoiceId
                    };
                }

                modernPosEkasaResponse.Success = false;
                modernPosEkasaResponse.ErrorMessage = documentResponse.errorMessage;
            }

            return modernPosEkasaResponse;
        }

        /// <summary>
        /// Returns 0 when the reply has no documents array.
        /// </summary>
        public async Task<int> GetOfflineDocumentsCount()
        {
            DocumentResponse documentResponse = await _landiEkasa.GetOfflineDocuments(new GetOfflineDocumentsRequest()).ConfigureAwait(false);
            return documentResponse.documents?.Length ?? 0;
        }

        /// <summary>
        /// Returns the offline documents as a JSON array, or an empty string when the reply has
        /// none.
        /// </summary>
        public async Task<string> GetOfflineDocuments()
        {
            DocumentResponse documentResponse = await _landiEkasa.GetOfflineDocuments(new GetOfflineDocumentsRequest()).ConfigureAwait(false);
            if (documentResponse.documents != null)
            {
                return JsonConvert.SerializeObject(documentResponse.documents);
            }

            return "";
        }

        /// <summary>
        /// The reply is ignored and the result is always an empty string, so callers cannot detect
        /// a failure from it.
        /// </summary>
        public async Task<string> SendOfflineDocuments()
        {
            await _landiEkasa.SendOfflineDocuments(new SendOfflineDocumentsRequest()).ConfigureAwait(false);
            return "";
        }

        /// <summary>
        /// Passes null instead of text to print, and treats the presence of rawData in the reply as
        /// success.
        /// </summary>
        public async Task<bool> ReprintLastTicket()
        {
            var printResponse = await _landiEkasa.Print(null).ConfigureAwait(false);
            return printResponse.rawData != null;
        }
    }
}
