/*
 * Pulls framed UTF-8 text packets out of a shared byte cache and hands each one to every
 * registered handler. Receive gets the texts from FindAllTexts, which calls FindOneDataPackage
 * until no complete packet with a valid checksum remains. After each packet is found, its range is
 * subtracted from the cache before the next search. A packet is the four header bytes, a two-byte
 * big-endian payload length, the payload, and a two-byte CRC16 of the payload.
 */
using MShared.Common;
using System.Text;

namespace MManager.Remote
{
    public class CruiseStateReceiver
    {
        private const int HEADER = 0x7F010204;
        private byte[] header = new byte[4];
        private Dictionary<int, DataHandler> handlers = new Dictionary<int, DataHandler>();

        public CruiseStateReceiver()
        {
            // On a little-endian machine GetBytes yields 04 02 01 7F, so the reversal gives the
            // order 7F 01 02 04 that the scan compares against.
            header = BitConverter.GetBytes(HEADER);
            Array.Reverse(header);
        }

        /// <summary>
        /// A second handler added under the same id replaces the first.
        /// </summary>
        public void AddHandler(int hid, DataHandler handler) => handlers[hid] = handler;

        public bool RemoveHandler(int hid) => handlers.Remove(hid);

        public bool Receive(Cache cache)
        {
            List<string> texts = FindAllTexts(cache);

            if (texts.Count > 0)
            {
                // Every handler sees every text, called with its own id, and one handler gets all
                // the texts before the next handler starts.
                foreach (var kv in handlers)
                {
                    texts.ForEach(text => kv.Value(kv.Key, text));
                }
            }

            return texts.Count > 0;
        }

        private List<string> FindAllTexts(Cache cache)
        {
            List<string> texts = new List<string>();
            for (; ; )
            {
                if (!FindOneDataPackage(cache, header, out int index, out int length))
                {
                    break;
                }
                // The payload starts six bytes past the header match, and its length leaves out
                // the eight framing bytes; e.g. a length field of 10 gives a packet length of 18
                // and a 10-byte text.
                string text = Encoding.UTF8.GetString(cache.Buffer, index + 6, length - 8);
                texts.Add(text);
                Logger.Info(this, $"FindAllTexts(), text={text}.");
                cache -= (index, length);
            }
            return texts;
        }

        private static bool FindOneDataPackage(Cache cache, byte[] head, out int index, out int length)
        {
            index = length = -1;
            for (int i = 0, j = 0; i < cache.Used - head.Length - 6; i++, j = 0)
            {
                for (int k = 0; k < head.Length; k++)
                {
                    j += (cache.Buffer[i + k] == head[k]) ? 1 : 0;
                }
                if (j == head.Length)
                {
                    index = i;
                    int len = (cache.Buffer[i + head.Length] << 8) | cache.Buffer[i + head.Length + 1];
                    length = len + 8;
                    // A packet that is not yet fully buffered is left in place, and the scan moves
                    // on.
                    if (length <= cache.Used - i && cache.Used <= cache.Buffer.Length)
                    {
                        int crc1 = (cache.Buffer[i + 6 + len] << 8) | cache.Buffer[i + 6 + len + 1];
                        ushort crc2 = CRC16(cache.Buffer, i + 6, i + 6 + len);
                        if (crc1 == crc2) return true;
                        // A packet whose checksum fails is dropped, and the search goes on at the
                        // bytes that followed it, so the packets after it are still read.
                        cache -= (i, length);
                        i--;
                    }
                }
            }
            return false;
        }

        public static ushort CRC16(byte[] bytes, int start, int end)
        {
            int crc = 0xFFFF;
            for (int i = start; (i < end) && (i < bytes.Length); i++)
            {
                crc ^= bytes[i] & 0xFF;
                for (int j = 0; j < 8; j++)
                {
                    crc = ((crc & 1) == 1) ? (crc >> 1) ^ 0xA001 : (crc >> 1);
                }
            }
            // The bytes are swapped so that a checksum sent low byte first reads back equal under
            // the big-endian read above; e.g. 0x1234 becomes 0x3412, and the mask drops the bits
            // shifted past 16.
            crc = ((crc >> 8) | (crc << 8));
            return Convert.ToUInt16(crc & 0xFFFF);
        }

        public delegate void DataHandler(int hid, string data);
    }
}
