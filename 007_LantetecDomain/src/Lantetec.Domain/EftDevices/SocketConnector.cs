//    [EftDevice] Lantetec.Domain.EftDevices.SocketConnector
namespace Lantetec.Domain.EftDevices
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Text;
	using System.Timers;
	using System.Threading;
	using System.Collections.Generic;
	using Lantetec.Domain.Utils;
	
	/// <summary>
	/// Connects to a TCP peer, or listens for peers, in one of two modes. In async mode,
	/// connections are kept as SocketConnectionstate entries and incoming messages are framed by a
	/// 4-byte length prefix. In sync mode, each Send opens its own short connection and reads one
	/// reply. The base On... handlers only log, and subclasses override them to act on connects,
	/// timeouts and received data.
	/// </summary>
	public class SocketConnector
    {
		/// <summary>
		/// Started by ConnectAsync and stopped either by OnBeginConnect or by its own Elapsed
		/// handler, so it limits a single connection attempt; System.Timers.Timer raises Elapsed on
		/// a thread pool thread.
		/// </summary>
		private System.Timers.Timer TimerConnectionTimeout;
		/// <summary>
		/// Set by ListenAsync so that DisconnectAsync can close the accepting socket and end the
		/// accept loop.
		/// </summary>
		private Socket listenerSocket;
		public enum socketconnectormode {
				sync,
				async
		}
        public enum socketconnectorstates
        {
            idle,
			disconnected,
			connecting,
			connected
		}
		/// <summary>
		/// In seconds; the constructor overwrites it and multiplies it by 1000 for the timer, so 10
		/// gives an interval of 10000 ms, and a value of zero or less makes the Interval setter
		/// throw.
		/// </summary>
		private int ConnectionTimeout = 10;
		/// <summary>
		/// Written by Connect, ConnectSync, OnBeginConnect, OnConnectRequest and DisconnectAsync;
		/// the timeout handler does not change it.
		/// </summary>
		protected socketconnectorstates state;
        protected socketconnectormode mode;
		
		// each src/dest creates one entry in this list
		private List<SocketConnectionstate> socketcontainers = new List<SocketConnectionstate>();
		/// <summary>
		/// Both start as 0 and "" in the constructor, so the caller must set them before Connect,
		/// Listen or Send.
		/// </summary>
		public int ipport;
		/// <summary>
		/// The async paths pass this to IPAddress.Parse, so it must be a literal address there;
		/// SendSync hands it to TcpClient, which also resolves host names.
		/// </summary>
		public string ipadress;

        /// <summary>
        /// Only prepares the timeout timer, disabled; no socket is created until Connect or Listen.
        /// ConnectionTimeoutRef is in seconds.
        /// </summary>
        public SocketConnector(socketconnectormode mymode, int ConnectionTimeoutRef)
        {
            mode = mymode;
            ipadress = "";
            ipport = 0;
			ConnectionTimeout = ConnectionTimeoutRef;
            TimerConnectionTimeout = new System.Timers.Timer();
            TimerConnectionTimeout.Interval = ConnectionTimeout * 1000;  // miliseconds
            TimerConnectionTimeout.Elapsed += new ElapsedEventHandler(OnTimerConnectionTimeout);
            TimerConnectionTimeout.Enabled = false;
        }

        public socketconnectorstates State
        {
            get
            {
                return state;
            }
        }

        public socketconnectormode Mode
        {
            get
            {
                return mode;
            }
        }

        /// <summary>
        /// In async mode, returns true even when no entry is connected and nothing was queued.
        /// False is returned only when mode holds a value outside the two enum members.
        /// </summary>
        public virtual bool Send(byte[] BytesToSend)
        {
            if (mode == socketconnectormode.async)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnectormode:Send (async), sending {BytesToSend.Length} bytes.");
                // Queuing under the lock keeps callbacks from adding or removing entries while the
                // loop walks the list; each connected entry, incoming or outgoing, gets the same
                // bytes.
                lock (socketcontainers)
                {
                    foreach (SocketConnectionstate sockCon in socketcontainers)
                    {
                        if (sockCon.Sock.Connected)
                        {
                            sockCon.SendAsync(BytesToSend, OnEndSend);
                        }
                    }
                }
                return true;
            }
            else if (mode == socketconnectormode.sync)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnectormode:Send (sync), sending {BytesToSend.Length} bytes.");
                return SendSync(BytesToSend);
            }

            return false;
        }

        /// <summary>
        /// Opens a new TCP connection for this one send, writes the whole buffer, takes whatever a
        /// single Read returns (at most 16384 bytes) as the reply, and closes. Unlike the async
        /// path, no length prefix is added or stripped here.
        /// </summary>
        private bool SendSync(byte[] BytesToSend)
        {
            try
            {
                int port = ipport;
                using (TcpClient client = new TcpClient(ipadress, port))
                {

                    PosDevice.DeviceLoggerStatic($"  SocketConnectionState:SendSync, sending {BytesToSend.Length} bytes.");
                    NetworkStream stream = client.GetStream();
                    stream.Write(BytesToSend, 0, BytesToSend.Length);

                    Byte[] bytesReceived = new Byte[16384];
                    int bytes = stream.Read(bytesReceived, 0, bytesReceived.Length);
                    PosDevice.DeviceLoggerStatic($"SocketConnectionState:SendSync: incoming, Received {bytes} bytes.");

                    // ASCII decoding turns any byte above 127 into '?'.
                    string responseData = Encoding.ASCII.GetString(bytesReceived, 0, bytes);
                    PosDevice.DeviceLoggerStatic($"SocketConnectionState:SendSync: incoming, Received {responseData}");
                    // The connection state argument is null on this path, so overrides of
                    // OnStringDataReady must accept a null second argument.
                    OnStringDataReady(responseData,null);
                    client.Close();
                }
                // True means the write and one read completed, even if the read returned 0 bytes;
                // any exception is logged and yields false.
                return true;
            }
            catch (SocketException e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: SendSync socketexception '{e.Message}'.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: SendSync exception '{e.Message}'.");
            }
            return false;
        }

        /// <summary>
        /// Completes a send queued by Send in async mode. It casts AsyncState to
        /// SocketConnectionstate, so the state object given with the send must be that entry.
        /// </summary>
        public virtual void OnEndSend(IAsyncResult asyncResult)
        {
            try
            {
                int N_bytesSent = ((SocketConnectionstate)asyncResult.AsyncState).Sock.EndSend(asyncResult);

                PosDevice.DeviceLoggerStatic($"  SocketConnector:OnEndSend, number of bytes sent:{N_bytesSent}.");
            }
            catch (SocketException e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnEndSend socketexception '{e.Message}'.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnEndSend exception '{e.Message}'.");
            }
        }

        /// <summary>
        /// The base version only logs the byte count; an exception while logging is caught and
        /// logged.
        /// </summary>
        public virtual void OnDataReady(byte[] IncomingBytes, int IncomingBytesLength, SocketConnectionstate sockectconnectionstate)
        {
            try
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector:OnDataReady, recieved {IncomingBytesLength} bytes.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnDataReady exception '{e.Message}'.");
            }
        }

        /// <summary>
        /// Receives one complete message. In async mode the 4-byte prefix has already been removed;
        /// in sync mode it gets the raw reply with a null state. Length counts characters, which
        /// equals bytes after ASCII decoding.
        /// </summary>
        public virtual void OnStringDataReady(string IncomingString, SocketConnectionstate sockectconnectionstate)
        {
            try
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector:OnStringDataReady, recieved {IncomingString.Length} bytes.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnStringDataReady exception '{e.Message}'.");
            }
        }

        /// <summary>
        /// Handles one completed receive on an entry and re-arms it. Messages are framed as a
        /// 4-byte big-endian length, which does not count itself, followed by the payload. Example:
        /// one read of 9 bytes 00 00 00 05 'HELLO' copies the 4 prefix bytes, sets
        /// MessageLengthReceived to 9 and MessageLengthToReceive to 5+4=9, appends all 9 bytes as
        /// text, finds 9 is not below 9, strips 4 characters and delivers "HELLO".
        /// </summary>
        public virtual void OnRecievedData(IAsyncResult ar)
        {
            try
            {
                int bytesRead;
                SocketConnectionstate so = (SocketConnectionstate)ar.AsyncState;
                // Even when the socket reports not connected, the pending receive is ended and a
                // new one is armed before returning.
                if (!so.Sock.Connected)
                {
                    bytesRead = so.Sock.EndReceive(ar);
                    PosDevice.DeviceLoggerStatic($"  SocketConnector: OnRecievedData, not connected, received {bytesRead} bytes.'");
                    so.SetupRecieveCallback(this);
                    return;
                }
                bytesRead = so.Sock.EndReceive(ar);
                // While LengthReceived is false, prefix bytes are still being collected into
                // bytebufferforlength.
                if (!so.LengthReceived)
                {
                    int indexOffset = 0;
                    // Takes only the prefix bytes still missing, capped at what this read
                    // delivered; for example, 1 byte already held and 9 read gives 3.
                    int bytesToRead = 4 - so.MessageLengthReceived;
                    if (bytesToRead > bytesRead)
                    {
                        bytesToRead = bytesRead;
                    }
                    PosDevice.DeviceLoggerStatic($"  SocketConnector:OnReceiveData, have to read {bytesToRead} bytes to get length.");
                    // Prefix bytes go to positions MessageLengthReceived onward, while indexOffset
                    // walks this read's buffer from 0.
                    for (int i = so.MessageLengthReceived; i < so.MessageLengthReceived + bytesToRead; i++)
                    {
                        if (EftDevice.Tracing)
                        {
                            PosDevice.DeviceLoggerStatic($"  SocketConnector:OnReceiveData, reading {indexOffset}.");
                            PosDevice.DeviceLoggerStatic($"  SocketConnector:OnReceiveData, reading byte {BitConverter.ToString(so.bytebuffer, indexOffset, 1)} for length.");
                        }
                        so.bytebufferforlength[i] = so.bytebuffer[indexOffset++];
                    }
                    // Adds the whole read, not only the prefix part, so payload bytes arriving in
                    // the same read are already counted when compared with MessageLengthToReceive.
                    so.MessageLengthReceived += bytesRead;
                    if (so.MessageLengthReceived >= 4)
                    {
                        so.LengthReceived = true;
                        // Big-endian decode: bytes 00 00 01 02 give 256 + 2 = 258.
                        so.MessageLengthToReceive = Convert.ToInt32(so.bytebufferforlength[0]) * 256 * 256 * 256;
                        so.MessageLengthToReceive += Convert.ToInt32(so.bytebufferforlength[1]) * 256 * 256;
                        so.MessageLengthToReceive += Convert.ToInt32(so.bytebufferforlength[2]) * 256;
                        so.MessageLengthToReceive += Convert.ToInt32(so.bytebufferforlength[3]);
                        PosDevice.DeviceLoggerStatic($"  SocketConnector:OnRecievedData, length of incoming message is known:{so.MessageLengthToReceive}.");
                        // Adding the prefix size makes the target comparable with
                        // MessageLengthReceived, which also counts the 4 prefix bytes.
                        so.MessageLengthToReceive += 4; // this was not counted
                        // Exactly 4 means this read held nothing but the prefix, so there is no
                        // text to append yet.
                        if (so.MessageLengthReceived == 4)
                        {
                            // only length received, read again
                            PosDevice.DeviceLoggerStatic($"  SocketConnector:OnReceiveData, only length received, continuing for the rest.");
                            so.SetupRecieveCallback(this);
                            return;
                        }
                    }
                    else if (bytesRead > 0)
                    {
                        // Prefix still incomplete after a non-empty read, so wait for more; a
                        // zero-byte read instead falls through to the empty-data branch below.
                        PosDevice.DeviceLoggerStatic($"  SocketConnector:OnRecievedData, nr of bytes recieved:{so.MessageLengthReceived}, length not yet available.");
                        so.SetupRecieveCallback(this);
                        return;
                    }
                }
                else
                {
                    // Prefix already known, so this read is all payload and only the count is
                    // updated.
                    so.MessageLengthReceived += bytesRead;
                }

                // A zero-byte read skips appending and goes straight to the completion check with
                // whatever text is buffered.
                if (bytesRead > 0)
                {
                    // The prefix bytes are appended as characters together with the payload; this
                    // is why four characters are removed when the message is delivered.
                    so.incomingstring.Append(Encoding.ASCII.GetString(so.bytebuffer, 0, bytesRead));
                    PosDevice.DeviceLoggerStatic($"  SocketConnector:OnRecievedData, nr of bytes recieved:{so.MessageLengthReceived}, {so.MessageLengthToReceive} required.");
                    if (so.MessageLengthReceived < so.MessageLengthToReceive)
                    {
                        // more to be recieved
                        PosDevice.DeviceLoggerStatic($"  SocketConnector:OnRecievedData, more required.");
                        so.SetupRecieveCallback(this);
                        return;
                    }
                }

                // The buffer holds text either because the target length was reached or because a
                // zero-byte read ended the stream after data had already been buffered.
                if (so.incomingstring.Length > 1)
                {
                    // Drops the four prefix characters that were appended along with the payload.
                    string tmpStr = so.incomingstring.ToString().Remove(0, 4);
                    PosDevice.DeviceLoggerStatic($"  SocketConnector:OnRecievedData, no more available, received {so.incomingstring.Length} bytes.");
                    // The text is taken and the buffer cleared before the callback. Counters are
                    // reset and the next receive is armed only after OnStringDataReady returns, so
                    // a slow override delays further reads on this connection.
                    so.incomingstring.Length = 0;
                    OnStringDataReady(tmpStr, so);
                    so.MessageLengthReceived = 0;
                    so.MessageLengthToReceive = 0;
                    so.LengthReceived = false;
                    so.SetupRecieveCallback(this);
                }
                else
                {
                    // If no data was recieved then the connection is probably dead
                    PosDevice.DeviceLoggerStatic($"  SocketConnector:OnReceiveData, no data received, disconneccted.");
                    // Removing the entry under the lock stops Send from targeting it; a zero-byte
                    // TCP receive means the peer closed its side.
                    so.Disconnect();
                    lock (socketcontainers)
                    {
                        socketcontainers.Remove(so);
                    }
                }
            }
            catch (SocketException e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnRecievedData socketexception '{e.Message}'.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnRecievedData exception '{e.Message}'.");
            }
        }

        /// <summary>
        /// The state becomes connecting before dispatch. In async mode the return value only says
        /// whether the attempt started; the result arrives later in OnBeginConnect or
        /// OnConnectionTimeout.
        /// </summary>
        public virtual bool Connect()
        {
            state = socketconnectorstates.connecting;
            if (mode == socketconnectormode.async)
            {
                return ConnectAsync();
            }
            else if (mode == socketconnectormode.sync)
            {
                return ConnectSync();
            }
            return false;
        }

        /// <summary>
        /// IPv4 only. A non-literal address makes IPAddress.Parse throw; that is caught and gives
        /// false, leaving the state as connecting.
        /// </summary>
        private bool ConnectAsync()
        {
            try
            {
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IPEndPoint hostEndPoint = new IPEndPoint(IPAddress.Parse(ipadress), ipport);
                PosDevice.DeviceLoggerStatic("  SocketConnector:ConnectAsync, starting connect.");
                s.Blocking = false;
                AsyncCallback callback = this.OnBeginConnect;
                // The timer starts before BeginConnect so that the timeout covers the whole
                // attempt.
                TimerConnectionTimeout.Start();
                // The socket itself is passed as the async state, which OnBeginConnect casts back.
                s.BeginConnect(hostEndPoint, callback, s);
                state = socketconnectorstates.connecting;
            }
            catch (SocketException e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: ConnectAsync socketexception '{e.Message}'.");
                return false;
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: ConnectAsync exception '{e.Message}'.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// No socket is opened here, because SendSync creates its own connection on every call.
        /// </summary>
        private bool ConnectSync()
        {
            // for the time beeing, just set state
            state = socketconnectorstates.connected;
            return true;
        }

        /// <summary>
        /// The connect has happended, either succeeded or failed
        /// </summary>
        /// <param name="ar">The results of the async operation</param>
        public virtual void OnBeginConnect(IAsyncResult ar)
        {
            try
            {
                PosDevice.DeviceLoggerStatic("  SocketConnector:OnBeginConnect.");
                // so, lets get back to the socket from the result, which send the socket as a parameter
                state = socketconnectorstates.disconnected;
                Socket s = (Socket)ar.AsyncState;
                TimerConnectionTimeout.Enabled = false;
                TimerConnectionTimeout.Stop();

                if (s.Connected)
                {
                    PosDevice.DeviceLoggerStatic("  SocketConnector:OnBeginConnect, connected.");
                    // On success the entry is registered and its first receive is armed before
                    // EndConnect; the state becomes connected and OnConnected runs on this
                    // callback thread.
                    SocketConnectionstate sConn = new SocketConnectionstate(s, "outgoing");
                    // Add to container for later adminstration
                    lock (socketcontainers)
                    {
                        socketcontainers.Add(sConn);
                    }
                    sConn.MessageLengthReceived = 0;
                    sConn.MessageLengthToReceive = 0;
                    sConn.SetupRecieveCallback(this);
                    s.EndConnect(ar);
                    state = socketconnectorstates.connected;
                    OnConnected();
                }
                else PosDevice.DeviceLoggerStatic("  SocketConnector:OnBeginConnect, not connected!.");
            }
            catch (SocketException e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnBeginConnect socketexception '{e.Message}'.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnBeginConnect exception '{e.Message}'.");
            }
        }

        /// <summary>
        /// Stops the timer so that it fires once per attempt. It does not close the pending socket
        /// or change the state; reacting is left to OnConnectionTimeout.
        /// </summary>
        private void OnTimerConnectionTimeout(Object source, ElapsedEventArgs e)
        {
            // Connection attempt has taken to long
            TimerConnectionTimeout.Enabled = false;
            TimerConnectionTimeout.Stop();
            PosDevice.DeviceLoggerStatic("  SocketConnector:OnTimerConnectionTimeout.");
            OnConnectionTimeout();
        }

        public virtual void OnConnectionTimeout()
        {
            PosDevice.DeviceLoggerStatic("  SocketConnector:OnConnectionTimeout.");
        }

        public virtual void OnConnected()
        {
            PosDevice.DeviceLoggerStatic("  SocketConnector:OnConnected.");
        }

        /// <summary>
        /// Dispatches on mode; in sync mode nothing is opened and true is returned.
        /// </summary>
        public virtual bool Listen()
        {
            if (mode == socketconnectormode.async)
            {
                return ListenAsync();
            }
            else if (mode == socketconnectormode.sync)
            {
                return ListenSync();
            }
            return false;
        }

        private bool ListenSync()
        {
            return true;
        }

        /// <summary>
        /// Looks up the local host's addresses only to refuse listening when the list is empty. It
        /// then binds to ipadress and ipport, with a backlog of 10, and starts the accept loop that
        /// OnConnectRequest keeps going.
        /// </summary>
        private bool ListenAsync()
        {
            try
            {
                IPAddress[] AllIpAddresses = null;
                string strHostName = Dns.GetHostName();
                IPHostEntry ipEntry = Dns.GetHostEntry(Dns.GetHostName());
                AllIpAddresses = ipEntry.AddressList;

                if (AllIpAddresses == null || AllIpAddresses.Length < 1)
                {
                    return false;
                }
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                s.Blocking = false;
                IPEndPoint hostEndPoint = new IPEndPoint(IPAddress.Parse(ipadress), ipport);
                s.Bind(hostEndPoint);
                s.Listen(10);
                // Kept so that DisconnectAsync can close it; closing it makes the pending accept
                // fail and ends the loop.
                listenerSocket = s;
                s.BeginAccept(new AsyncCallback(OnConnectRequest), s);
                return true;
            }
            catch (SocketException e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: ListenAsync socketexception '{e.Message}'.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: ListenAsync exception '{e.Message}'.");
            }
            return false;
        }

        /// <summary>
        /// Accepts one client, registers it as an incoming entry, arms its receive, and then
        /// re-arms the accept for the next client. After the listener is closed, EndAccept throws,
        /// the exception is logged and no new accept is armed.
        /// </summary>
        public virtual void OnConnectRequest(IAsyncResult ar)
        {
            PosDevice.DeviceLoggerStatic("  SocketConnector: incoming OnConnectRequest.");
            try
            {
                Socket listener = (Socket)ar.AsyncState;

                SocketConnectionstate scon = new SocketConnectionstate(listener.EndAccept(ar), "incoming");
                // save in collection for later adminstration
                lock (socketcontainers)
                {
                    socketcontainers.Add(scon);
                }
                scon.SetupRecieveCallback(this);
                // Becomes connected at the first accepted client and is not reset here when
                // clients drop.
                state = socketconnectorstates.connected;
                listener.BeginAccept(new AsyncCallback(OnConnectRequest), listener);
            }
            catch (SocketException e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnConnectRequest socketexception '{e.Message}'.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: OnConnectRequest exception '{e.Message}'.");
            }
        }

        /// <summary>
        /// disconnect and disconnect all clients
        /// </summary>
        public virtual Boolean Disconnect()
        {
            PosDevice.DeviceLoggerStatic("  SocketConnector:Disconnect.");
            try
            {
                if (mode == socketconnectormode.async)
                {
                    return DisconnectAsync();
                }
                else if (mode == socketconnectormode.sync)
                {
                    return DisconnectSync();
                }
            }
            catch (SocketException e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: Disconnect socketexception '{e.Message}'.");
            }
            catch (Exception e)
            {
                PosDevice.DeviceLoggerStatic($"  SocketConnector: Disconnect exception '{e.Message}'.");
            }
            return false;
        }

        /// <summary>
        /// Disconnects and forgets every entry, incoming and outgoing, closes the listener if there
        /// is one, and leaves the state as disconnected.
        /// </summary>
        private Boolean DisconnectAsync()
        {
            // disconnect and disconnect all clients
            lock (socketcontainers)
            {
                foreach (SocketConnectionstate sock in socketcontainers)
                {
                    PosDevice.DeviceLoggerStatic("  SocketConnector: DisconnectAsync socketstate.");
                    sock.Disconnect();
                }
                socketcontainers.Clear();
            }
            if (listenerSocket != null)
            {
                listenerSocket.Close();
                listenerSocket = null;
            }
            state = socketconnectorstates.disconnected;
            return true;
        }

        /// <summary>
        /// Nothing stays open in sync mode, because SendSync disposes its TcpClient before
        /// returning.
        /// </summary>
        private Boolean DisconnectSync()
        {
            // for now return true, forget the closure of opened client
            return true;
        }
    }
}
