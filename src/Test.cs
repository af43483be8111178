/*
 * Reassembles length-prefixed binary frames from a byte stream and logs each payload decoded with
 * ZenMessagePack.DeserializeObject. ResponseData(byte[]) appends incoming bytes to currentData,
 * wraps a copy in a fresh BinaryReader and starts the frame coroutine. That coroutine reads one
 * frame, adds its size to readedCount and starts itself again on the same reader while more bytes
 * remain. Consumed bytes are then cut from currentData, and an incomplete frame waits there for
 * the next call to append the rest. Start feeds one sample buffer through this path.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Test : MonoBehaviour
{
    /// <summary>
    /// Holds the received bytes that are not yet consumed, carried between calls; it is null when
    /// nothing is pending.
    /// </summary>
    private byte[] currentData;
    /// <summary>
    /// Counts the bytes of currentData consumed by complete frames in the current parse; it goes
    /// back to 0 once those bytes are cut from currentData.
    /// </summary>
    private int readedCount;
    private BinaryReader reader;

    // Start is called before the first frame update
    void Start()
    {
        App.Trace(System.BitConverter.ToInt32(new byte[] { 0, 0, 2, 234 }, 0), DebugColor.normal);
        byte[] sample = new byte[]{ 1,1,0,0,3,0,0,2,20,130,169,115,101,115,115,105,111,110,105,100,206,122,93,244,228,164,100,101,115,99,222,0,41,162,105,100,3,168,117,115,101,114,110,97,109,101,170,112,108,97,121,101,114,49,50,51,52,165,111,114,100,101,114,0,169,115,101,97,116,79,114,100,101,114,0,165,111,119,110,101,114,194,169,115,101,115,115,105,111,110,73,100,206,122,93,244,228,168,105,115,80,108,97,121,101,114,195,175,114,101,109,97,105,110,67,97,114,100,67,111,117,110,116,0,170,99,104,105,112,67,104,97,110,103,101,0,171,100,105,115,112,108,97,121,78,97,109,101,170,112,108,97,121,101,114,49,50,51,52,165,101,109,97,105,108,192,166,109,111,98,105,108,101,160,167,97,100,100,114,101,115,115,192,166,97,118,97,116,97,114,162,109,51,170,102,97,99,101,66,111,111,107,73,100,192,167,108,111,98,98,121,73,100,0,166,103,101,110,100,101,114,1,164,107,111,105,110,100,164,103,111,108,100,206,0,1,111,13,163,101,120,112,0,169,101,120,112,84,97,114,103,101,116,0,165,108,101,118,101,108,0,168,97,108,108,76,101,118,101,108,0,163,119,105,110,0,164,108,111,115,115,0,164,100,114,97,119,0,172,112,114,111,118,105,100,101,114,67,111,100,101,165,110,65,111,84,50,166,111,110,108,105,110,101,194,167,105,115,82,101,97,100,121,194,165,101,120,116,114,97,128,177,105,115,70,105,114,115,116,76,111,103,105,110,84,111,100,97,121,194,167,101,120,112,105,114,101,100,194,166,107,105,99,107,101,100,194,167,108,105,110,107,95,102,98,194,168,108,105,110,107,95,97,99,99,195,175,105,115,70,105,114,115,116,80,117,114,99,104,97,115,101,194,172,105,115,76,105,107,101,82,101,119,97,114,100,195,172,105,115,82,97,116,101,82,101,119,97,114,100,195,170,112,114,111,112,101,114,116,105,101,115,132,173,117,115,101,114,95,98,101,116,95,112,114,101,118,0,175,99,108,105,101,110,116,95,112,108,97,116,102,111,114,109,167,65,110,100,114,111,105,100,174,99,108,105,101,110,116,95,118,101,114,115,105,111,110,165,49,46,48,46,49,168,117,115,101,114,95,98,101,116,0,171,112,108,97,121,101,100,67,97,114,100,115,144,173,97,99,113,117,105,114,101,100,67,97,114,100,115,144};
        ResponseData(sample);
    }

    public void ResponseData(byte[] data)
    {
        if (data != null && data.Length > 0)
        {
            if (currentData == null)
            {
                currentData = data;
            }
            else
            {
                // Later chunks are appended, so a frame split across two calls is parsed once both
                // halves have arrived.
                currentData = currentData.Concat(data).ToArray();
            }
        }
        if (currentData == null || currentData.Length <= 0)
        {
            return;
        }
        if (reader == null)
        {
            try
            {
                // Because the reader wraps a copy of currentData, reader positions line up with
                // indexes into currentData at the start of the parse.
                byte[] task = new byte[currentData.Length];
                System.Array.Copy(currentData, task, currentData.Length);
                reader = new BinaryReader(new MemoryStream(task));
                // Unity runs a coroutine synchronously up to its first yield inside
                // StartCoroutine. The frame coroutine, including the ones it starts, yields only
                // at its end, so all parsing finishes before the finally block closes the reader.
                StartCoroutine(ResponseData(reader));
                return;
            }
            catch (System.Exception e)
            {
                App.Trace("ResponseData(byte[] data) throw: " + e.Message, DebugColor.normal);
                return;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                // Clearing the reader lets the next call build a new one; the return inside try
                // still runs this block.
                reader = null;
            }

        }
    }

   IEnumerator ResponseData(BinaryReader reader) {
        // The call-type byte selects the header shape. Type 1 has four single bytes followed by a
        // 4-byte length, and type 2 has three single bytes followed by the length.
        byte call_type = reader.ReadByte();
        if (call_type == 1)
        {
            byte sendOption = reader.ReadByte();
            byte controllerIdMessageType = reader.ReadByte();
            byte controllerId = reader.ReadByte();
            byte type = reader.ReadByte();

            byte[] task = reader.ReadBytes(4);
            // The length arrives most significant byte first, and reversing it lets BitConverter
            // read it on a little-endian machine; for example, 0,0,1,0 becomes 256.
            System.Array.Reverse(task);
            int payLoadSize = System.BitConverter.ToInt32(task, 0);
            App.Trace("payLoadSize " + payLoadSize, DebugColor.normal);
            // A type-1 header is 9 bytes: call type, four single bytes and the 4-byte length. The
            // check is made against the bytes left after the frames already read.
            int bufferLength = ((int)reader.BaseStream.Length);
            // For example, payLoadSize 20 in a 100-byte buffer with 40 bytes already read passes,
            // because 29 <= 60. If the check fails, nothing is counted and currentData keeps the
            // partial frame.
            if ((payLoadSize + 9) <= bufferLength - readedCount)
            {
                byte[] buffer = reader.ReadBytes(payLoadSize);
                string data_print = string.Empty;
                for (int a = 0; a < buffer.Length; a++)
                {
                    data_print += buffer[a] + ",";
                }
                App.Trace("111 RECV: " + payLoadSize + "|" + data_print, DebugColor.normal);
                App.Trace(ZenMessagePack.DeserializeObject(buffer), DebugColor.normal);

                readedCount += payLoadSize + 9;
                // Another frame is parsed only when more than a header's worth of bytes remain,
                // and the nested coroutine continues from the reader's current position.
                if ((bufferLength - readedCount) > 9)
                {
                    StartCoroutine(ResponseData(reader));
                }

            }
        }
        else if (call_type == 0x2)
        {
            byte controllerId3 = reader.ReadByte();
            byte type3 = reader.ReadByte();
            byte unknown4 = reader.ReadByte();
            byte[] task2 = reader.ReadBytes(4);
            System.Array.Reverse(task2);
            int neededBytes = System.BitConverter.ToInt32(task2, 0);
            
            int bufferLength = ((int)reader.BaseStream.Length);
            // Type-2 headers are 8 bytes: the call type, three single bytes and the 4-byte length.
            if ((neededBytes + 8) <= bufferLength - readedCount)
            {
                byte[] buffer = reader.ReadBytes(neededBytes);
                App.Trace(ZenMessagePack.DeserializeObject(buffer), DebugColor.normal);
                readedCount += neededBytes + 8;
                if ((bufferLength - readedCount) > 8)
                {
                    StartCoroutine(ResponseData(reader));
                }
            }
        }
        else
        {
            // Any other call type discards all pending bytes and resets the count, so parsing
            // restarts with the next received chunk.
            currentData = null;
            readedCount = 0;
        }
        if (readedCount > 0 && currentData != null && currentData.Length > 0)
        {
            // Drops completed frames from the front of currentData and leaves any partial frame
            // for the next call. When coroutines nest, the innermost one runs this first with the
            // total count and resets it to 0, so outer levels cut nothing more.
            currentData = currentData.Skip(readedCount).ToArray();
            readedCount = 0;
        }
        yield return 0;
    }
}
