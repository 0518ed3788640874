// Stand-in for the vendor SDK ten_lira_sdk_cs and the hardware behind it: a 256-byte I2C EEPROM.

using System;

namespace ten_lira_sdk_cs
{
    /// <summary>
    /// A 256-byte EEPROM, erased to 0xFF. The first byte of a write sets the word address; the bytes
    /// after it, and the bytes a read returns, follow from there, wrapping after 255.
    /// </summary>
    public class SimulatedEeprom
    {
        byte wordAddress;

        public byte[] Contents { get; } = new byte[256];

        public SimulatedEeprom()
        {
            Array.Fill(Contents, (byte)0xFF);
        }

        public void Write(byte[] data)
        {
            if (data.Length == 0)
            {
                return;
            }
            wordAddress = data[0];
            for (int i = 1; i < data.Length; i++)
            {
                Contents[wordAddress++] = data[i];
            }
        }

        public byte[] Read(int length)
        {
            byte[] data = new byte[length];
            for (int i = 0; i < length; i++)
            {
                data[i] = Contents[wordAddress++];
            }
            return data;
        }
    }
}
