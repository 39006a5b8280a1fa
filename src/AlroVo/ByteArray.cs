/*
 * Static helpers that write byte arrays to the log as hex and copy a buffer into a larger one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AlroVo
{
    class ByteArray
    {
        public static void debug(string text, byte[] data)
        {
            ZalmetroLog.WriteLine( getDebugStringFromByteArray(text, data) );
        }

        /// <summary>
        /// Each byte is written in unpadded uppercase hex followed by '|', so text 'T:' with {0x0A,
        /// 0xFF} gives 'T:A|FF|'.
        /// </summary>
        public static string getDebugStringFromByteArray(string text, byte[] data)
        {
            StringBuilder sb = new StringBuilder( text );
            for (int i = 0; i < data.Length; i++)
                sb.Append(data[i].ToString("X") + "|");

            return sb.ToString();
        }

        public static byte[] enlarge(byte[] buffer, int size)
        {
            // The original bytes keep their positions, and the extra size bytes at the end are
            // zero.
            byte[] result = new byte[buffer.Length + size];
            Buffer.BlockCopy(buffer, 0, result, 0, buffer.Length);

            return result;
        }

        public static void DebugFromLinkedList(string text, LinkedList<byte[]> list)
        {
            ZalmetroLog.WriteLine(text);
            // Copied into a List so each array can be indexed. Each array is logged with its index
            // in hex as its prefix.
            List<byte[]> list2 = new List<byte[]>(list);
            for (int i = 0; i < list.Count; i++)
                debug(i.ToString("X") + "|", list2[i]);
        }

        public static void DebugFromList(string text, List<byte[]> list)
        {
            ZalmetroLog.WriteLine(text);
            for (int i = 0; i < list.Count; i++)
                debug(i.ToString("X") + "|", list[i]);
        }
    }
}
