using System.Net.Sockets;

namespace CaltaVo
{
    // State object reading client data asynchronously  
    public class StateObject
    {
        // Client socket.  
        public Socket WorkSocket = null;
        // Size of receive buffer.  
        public const int BufferSize = 2048;

        /// <summary>
        /// Set when TempBuffer holds a partial frame that must be put in front of the next read.
        /// </summary>
        public bool UncompleteDataAvailable { get; set; }


        // Receive buffer.  
        public byte[] Buffer = new byte[BufferSize];

        /// <summary>
        /// Replaced by the parser's leftover bytes, so its length is not bounded by BufferSize.
        /// </summary>
        public byte[] TempBuffer = new byte[BufferSize];
    }
}
