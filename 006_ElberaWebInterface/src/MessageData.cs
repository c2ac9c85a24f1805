/*
 * Result of one parse: complete messages as text and bytes, whether any were found, and leftover
 * bytes of an unfinished frame.
 */
using System.Collections.Generic;

namespace CaltaVo
{
    public class MessageData
    {
        public List<string> Messages { get; set; }
        public List<byte[]> MessagesData { get; set; }
        public bool IsComplete { get; set; }
        public byte[] RemainingBytes;

        public MessageData()
        {
            IsComplete = false;
            Messages = new List<string>();
            MessagesData = new List<byte[]>();
        }
    }
}
