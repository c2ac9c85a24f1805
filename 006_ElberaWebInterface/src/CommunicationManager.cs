/*
 * Runs one TCP session with the payment app, exchanging frames that consist of a four-byte length
 * prefix followed by UTF-8 text. Connect blocks on a static reset event until ConnectCallback
 * fires, then starts the receive loop, so Send and the receive path expect Connect to have run
 * first. Each read is joined to any unfinished bytes kept in the StateObject, split into messages
 * by MessageParser, and each message goes to a handler whose key occurs in its text. Receiving
 * stops when a handler reports the transaction finished, when a read returns fewer than four
 * bytes, or when an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Net;
using CaltaVo.MessageHandlers;
using Serilog;

namespace CaltaVo
{
    public class CommunicationManager:IMessageSender
    {
        /// <summary>
        /// Static, so it is shared by every instance; ConnectCallback sets it on both success and
        /// failure, so Connect is released whether or not the connection came up.
        /// </summary>
        private static AutoResetEvent connectDone = new AutoResetEvent(false);
        private static String response = String.Empty;

        private string _ipAddress;
        private Socket _client;
        private MessageParser _messageParser;
        private IEventNotification _eventNotification;
        /// <summary>
        /// Keys are searched for as substrings of each incoming message, not matched exactly; a
        /// handler's Process result tells whether the transaction has finished.
        /// </summary>
        private Dictionary<string, MessageHandlerBase> _messageHandlers;
        private int _port = 50000;

        public CommunicationManager(string ipAddress, int port, IEventNotification eventNotification)
        {
            _ipAddress = ipAddress;
            _port = port;
            _eventNotification = eventNotification;
            _messageParser = new MessageParser();
            _messageHandlers = new Dictionary<string, MessageHandlerBase>();

            _messageHandlers.Add("vcs-device:displayNotification", new DisplayNotificationHandler(_eventNotification));
            _messageHandlers.Add("vcs-pos:pingResponse", new PingResponseHandler(_eventNotification));
            _messageHandlers.Add("vcs-pos:errorNotification", new ErrorNotificationHandler(_eventNotification));
            _messageHandlers.Add("vcs-device:errorNotification", new DeviceErrorNotificationHandler(_eventNotification));
            // This handler also receives the manager itself as its IMessageSender.
            _messageHandlers.Add("vcs-device:confirmationRequest", new ConfirmationRequestHandler(_eventNotification, this));
            _messageHandlers.Add("vcs-pos:financialTrxResponse", new FinancialTransactionResponseHandler(_eventNotification));
            _messageHandlers.Add("vcs-device:printerNotification", new PrinterNotificationHandler(_eventNotification));
            _messageHandlers.Add("vcs-pos:beFinalBalanceResponse", new BEFinalBalanceResponseHandler(_eventNotification));
            _messageHandlers.Add("vcs-pos:siConfigResponse", new SIConfigResponseHandler(_eventNotification));
            _messageHandlers.Add("vcs-pos:siInitResponse", new SIInitResponseHandler(_eventNotification));
            _messageHandlers.Add("vcs-pos:reversalResponse", new ReversalResponseHandler(_eventNotification));
        }

        /// <summary>
        /// Blocks until the connect attempt ends, throws if the socket is not connected, and on
        /// success starts the first asynchronous receive.
        /// </summary>
        public void Connect()
        {
            IPAddress ipAddress = IPAddress.Parse(_ipAddress);
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, _port);

            _client = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            try
            {
                _client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), _client);
                // Failures inside ConnectCallback are only logged and not thrown here, so the
                // Connected check below is what decides success.
                connectDone.WaitOne();
            }
            catch (Exception e)
            {
                Log.Error(e, "CommunicationManager -> Connect error " + e.Message);
                throw e;
            }

            if (!_client.Connected)
            {
                throw new ApplicationException("Payment app is not accessible!");
            }

            Log.Information("CommunicationManager -> Connected");
            Receive(_client);
        }


        /// <summary>
        /// Shuts down both directions before closing, so the peer sees an orderly end; the socket
        /// cannot be reused, and a later Connect builds a new one.
        /// </summary>
        public void Disconnect()
        {
            _client.Shutdown(SocketShutdown.Both);
            _client.Close();
            _client.Dispose();
        }
        
        
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                client.EndConnect(ar);

                Console.WriteLine("Socket connected to {0}", client.RemoteEndPoint.ToString());
                connectDone.Set();
            }
            catch (Exception e)
            {
                Log.Error(e, "CommunicationManager -> Connect callback error " + e.Message);
                // Set even on failure so the waiting Connect thread resumes and reports the
                // missing connection.
                connectDone.Set();
            }
        }
        

        private void Receive(Socket client)
        {
            try
            {
                if (!_client.Connected)
                {
                    return;
                }

                // The same StateObject is passed to every later BeginReceive, so its TempBuffer
                // carries a partial frame from one read to the next.
                StateObject state = new StateObject();
                state.WorkSocket = client;

                client.BeginReceive(state.Buffer, 0, StateObject.BufferSize, SocketFlags.None,
                    new AsyncCallback(ReceiveCallback), state);

                Log.Information("CommunicationManager -> Begin receive");
            }
            catch (Exception e)
            {
                Log.Error(e, "CommunicationManager -> Receive error " + e.Message);
            }
        }
        

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.WorkSocket;

                int bytesRead = client.EndReceive(ar);

                // Reads of fewer than four bytes, including the zero-byte read when the peer
                // closes, go to the else branch, and no further receive is started.
                if (bytesRead > 0 && bytesRead >= 4)
                {
                    byte[] receivedBytes = state.Buffer.Take(bytesRead).ToArray();

                    if (state.UncompleteDataAvailable && state.TempBuffer.Length > 0)
                    {
                        // Unfinished bytes from earlier reads go first; for example, 3 bytes kept
                        // plus 10 newly read gives 13 bytes to parse.
                        receivedBytes = Combine(state.TempBuffer, receivedBytes).ToArray();
                        state.UncompleteDataAvailable = false;
                    }
                    
                    var receviedData = _messageParser.Parse(receivedBytes);
                    // Logs only the bytes from this read, not the prepended ones.
                    var receivedString = Encoding.UTF8.GetString(state.Buffer, 0, bytesRead);

                    Log.Information($"CommunicationManager -> Receive callback data received {bytesRead}:{receivedString}");
                    
                    bool continueReceiving = true;

                    if (receviedData.IsComplete)
                    {
                        Log.Information($"CommunicationManager -> Receive callback msgData is complete, nr of messages received: {receviedData.Messages.Count}");

                        foreach (var msg in receviedData.Messages)
                        {
                            // Because of the break, only the first matching key handles a message;
                            // a message that matches no key is skipped.
                            foreach (var messageType in _messageHandlers.Keys)
                            {
                                if (msg.Contains(messageType))
                                {
                                    Log.Information("CommunicationManager -> Receive callback handling msg of type " + messageType);
                                    var transactionFinished = _messageHandlers[messageType].Process(msg);

                                    if (transactionFinished)
                                    {
                                        continueReceiving = false;
                                        Log.Information("CommunicationManager -> Receive callback transaction finish, stopping receiving");
                                    }

                                    Log.Information("CommunicationManager -> Receive callback handling msg of type " + messageType + " finished");
                                    break;
                                }
                            }
                        }

                        // At least one message was complete, but a trailing partial frame remains;
                        // it is kept so it can be prefixed to the next read.
                        if (receviedData.RemainingBytes != null && receviedData.RemainingBytes.Length > 0)
                        {
                            state.UncompleteDataAvailable = true;
                            state.TempBuffer = receviedData.RemainingBytes;

                            Log.Warning($"CommunicationManager -> Receive callback message received but with uncomplete message data too, uncomplete data length {state.TempBuffer.Length}");
                        }
                    }
                    else
                    {
                        // No full frame yet, so all the bytes are kept, including any earlier
                        // prefix, and the next read extends them.
                        state.UncompleteDataAvailable = true;
                        state.TempBuffer = receivedBytes;

                        Log.Information($"CommunicationManager -> Receive callback uncomplete message received, uncomplete data length {state.TempBuffer.Length}");
                    }

                    // Re-arming the read keeps the loop going; once a handler reports the
                    // transaction finished, nothing more is read on this socket.
                    if (continueReceiving)
                    {
                        client.BeginReceive(state.Buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                    }
                }
                else
                {
                    Log.Warning("CommunicationManager -> Receive callback 0 bytes read");
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "CommunicationManager -> Receive callback error " + e.Message);
            }
        }

        /// <summary>
        /// Concatenates the arrays lazily in argument order; callers call ToArray to get the actual
        /// bytes.
        /// </summary>
        IEnumerable<Byte> Combine(params byte[][] arrays)
        {
            foreach (byte[] array in arrays)
            {
                foreach (byte b in array)
                {
                    yield return b;
                }
            }
        }


        /// <summary>
        /// Does nothing when not connected; otherwise it starts the send asynchronously and returns
        /// before the bytes have gone out.
        /// </summary>
        public void Send(string data)
        {
            if (!_client.Connected)
            {
                return;
            }

            byte[] stringBytes = Encoding.UTF8.GetBytes(data);
            // On a little-endian host BitConverter puts the low byte first, so reversing gives
            // big-endian: a 300-byte payload gets the prefix 00 00 01 2C, which is how
            // MessageParser reads it.
            byte[] dataSizeInBytes = BitConverter.GetBytes(stringBytes.Length).Reverse().ToArray();
            var dataToSend = Combine(dataSizeInBytes, stringBytes).ToArray();

            _client.BeginSend(dataToSend, 0, dataToSend.Length, SocketFlags.None, new AsyncCallback(SendCallback), _client);
        }
        

        /// <summary>
        /// Completes the send; errors are only logged here and are not passed back to Send's
        /// caller.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                int bytesSent = client.EndSend(ar);
                Console.WriteLine("Sent {0} bytes to server.", bytesSent);
            }
            catch (Exception e)
            {
                Log.Error(e, "CommunicationManager -> Send callback error " + e.Message);
            }
        }
    }
}
