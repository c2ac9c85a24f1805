/*
 * Exposes payment-terminal operations to callers and turns notifications into events. Each Start
 * method builds a new CommunicationManager bound to this connector, connects, serializes one
 * request to XML and sends it. Connecting blocks, and it throws if the app is unreachable. Results
 * arrive later through the IEventNotification methods, which raise the matching events.
 * TransactionCompletedNotification disconnects the current manager before raising
 * TransactionCompletedEvent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CaltaVo.PosMessages;
using CaltaVo.Utils;
using Serilog;
using CaltaVo.Domain;
using PaymentRequest = CaltaVo.PosMessages.FinancialTrxRequest;

namespace CaltaVo
{
    public class PinpadConnector: IEventNotification
    {
        /// <summary>
        /// Raised from the notification methods below; when nothing is subscribed, the notification
        /// is dropped.
        /// </summary>
        public event Action<List<string>> DisplayEvent;
        public event Action<List<string>> PrinterEvent;
        public event Action<bool, string, TransactionInfo, uint?> TransactionCompletedEvent;

        private string _ipAddress;
        private string _posId;
        private int _port;

        /// <summary>
        /// Holds the manager created by the most recent Start call;
        /// TransactionCompletedNotification disconnects it.
        /// </summary>
        private CommunicationManager _manager;

        public PinpadConnector(string posId, string ipAddress, int port)
        {
            _posId = posId;
            _ipAddress = ipAddress;
            _port = port;
            Log.Information($"PinpadConnector-> PosId:{_posId}, IP address: {ipAddress}, port: {_port}");
        }

        public void DisplayNotification(List<string> displayLines)
        {
            DisplayEvent?.Invoke(displayLines);
        }

        public void PrinterNotification(List<string> printerLines)
        {
            PrinterEvent?.Invoke(printerLines);
        }
        

        public void TransactionCompletedNotification(bool success, string errorText, TransactionInfo transactionInfo, uint? trxSyncNumber)
        {
            // Null until a Start method has run; the socket is closed before subscribers are told
            // of the result.
            if (_manager != null)
            {
                _manager.Disconnect();
            }

            TransactionCompletedEvent?.Invoke(success, errorText, transactionInfo, trxSyncNumber);
        }

        public void StartPing()
        {
            _manager = new CommunicationManager(_ipAddress, _port, this);
            // Blocks until connected; if the app cannot be reached, the exception propagates and
            // nothing is sent.
            _manager.Connect();

            var data = XmlSerializerHelper.SerializeObject<PingRequest>(new PingRequest());
            // Connect has already started the receive loop, so the reply can be handled as soon as
            // it arrives.
            _manager.Send(data);

            Log.Information("StartPing-> " + data);
        }

        public void StartPayment(ulong amount, string currency)
        {
            _manager = new CommunicationManager(_ipAddress, _port, this);
            _manager.Connect();

            var currencyValue = CurrencyType.Item978;
            
            // Payment and refund send the same request type and differ only in transactionType: 0
            // here and 4 in StartRefund.
            var data = XmlSerializerHelper.SerializeObject<PaymentRequest>(new PaymentRequest()
            {
                posId = _posId,
                trxData = new TransactionData()
                {
                    amount = amount,
                    currency = currencyValue,
                    transactionType = 0
                }
            });

            _manager.Send(data);

            Log.Information("StartPayment-> " + data);
            Trace.WriteLine("StartPayment-> " + data);
        }

        public void StartCancel()
        {
            _manager = new CommunicationManager(_ipAddress, _port, this);
            _manager.Connect();
            
            // A reversal request carries only the POS id, with no amount.
            var data = XmlSerializerHelper.SerializeObject<ReversalRequest>(new ReversalRequest()
            {
                posId = _posId,
            });

            _manager.Send(data);

            Log.Information("StartPayment-> " + data);
            Trace.WriteLine("StartPayment-> " + data);
        }

        public void StartRefund(ulong amount, string currency)
        {
            _manager = new CommunicationManager(_ipAddress, _port, this);
            _manager.Connect();

            var currencyValue = CurrencyType.Item978;
            
            var data = XmlSerializerHelper.SerializeObject<PaymentRequest>(new PaymentRequest()
            {
                posId = _posId,
                trxData = new TransactionData()
                {
                    amount = amount,
                    currency = currencyValue,
                    transactionType = 4
                }
            });

            _manager.Send(data);

            Log.Information("StartPayment-> " + data);
            Trace.WriteLine("StartPayment-> " + data);
        }

        public void StartBEFinalBalance()
        {
            _manager = new CommunicationManager(_ipAddress, _port, this);
            _manager.Connect();

            // The final-balance, SI config and SI init requests likewise carry only the POS id.
            var data = XmlSerializerHelper.SerializeObject<BeFinalBalanceRequest>(new BeFinalBalanceRequest()
            {
                posId = _posId
            });

            _manager.Send(data);
            Log.Information("StartBEFinalBalance-> " + data);
        }

        public void StartSIConfig()
        {
            _manager = new CommunicationManager(_ipAddress, _port, this);
            _manager.Connect();

            var data = XmlSerializerHelper.SerializeObject<SiConfigRequest>(new SiConfigRequest()
            {
                posId = _posId
            });

            _manager.Send(data);
            Log.Information("StartSIConfig-> " + data);
        }

        public void StartSIInit()
        {
            _manager = new CommunicationManager(_ipAddress, _port, this);
            _manager.Connect();

            var data = XmlSerializerHelper.SerializeObject<SiInitRequest>(new SiInitRequest()
            {
                posId = _posId
            });

            _manager.Send(data);
            Log.Information("StartSIInit-> " + data);
        }
    }
}
