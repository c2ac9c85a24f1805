/*
 * Splits a byte buffer into frames, each a four-byte length prefix followed by that many UTF-8
 * bytes. Example: 00 00 00 03 'a' 'b' 'c' 00 00 gives the message "abc", IsComplete true and
 * RemainingBytes 00 00.
 */
using System;
using System.Linq;
using System.Text;

namespace CaltaVo
{
    public class MessageParser
    {
        public MessageData Parse(byte[] receivedData)
        {
            MessageData messageData = new MessageData();

            // Four bytes or fewer are returned whole as remaining, with IsComplete false, so even
            // the header of an empty message waits for more data.
            if (receivedData.Length <= 4)
            {
                messageData.RemainingBytes = receivedData.ToArray();
                return messageData;
            }

            byte[] restData = receivedData;

            while (restData.Length > 0)
            {
                if (restData.Length < 4)
                {
                    messageData.RemainingBytes = restData.ToArray();
                    break;
                }

                byte[] length = new byte[4] { restData[0], restData[1], restData[2], restData[3] };
                // Reversing before BitConverter reads the prefix big-endian on a little-endian
                // host.
                uint msgLength = BitConverter.ToUInt32(length.Reverse().ToArray(), 0);
                
                if (restData.Length - 4 >= msgLength)
                {
                    messageData.IsComplete = true;
                    messageData.Messages.Add(Encoding.UTF8.GetString(restData.Skip(4).Take((int)msgLength).ToArray()));
                    messageData.MessagesData.Add(restData.Skip(4).Take((int)msgLength).ToArray());

                    if (restData.Length - 4 == msgLength)
                    {
                        restData = new byte[0];
                    }
                    else
                    {
                        restData = restData.Skip((int)msgLength + 4).Take(restData.Length - ((int)msgLength + 4)).ToArray();
                    }
                }
                else
                {
                    // The frame body has not fully arrived, so everything from its header onward
                    // is kept and the loop ends.
                    messageData.RemainingBytes = restData.ToArray();
                    restData = new byte[0];
                }
            }

            return messageData;
        }
    }
}
